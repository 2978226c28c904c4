using System;
using System.Runtime.Serialization;

using DALLETRA.Events;
using DALLETRA.Filters;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Extensions;

namespace DALLETRA.TransformFramework.Connections
{
    /// <summary>
    /// A <see cref="Plug"/> which is designed to accept a singal payload, meaning
    /// it has input "semantics" instead of input/output "semantics" (see
    /// http://thesaurus.com/browse/semantics)
    /// </summary>
    [Serializable]
    public class SignalPlug : Plug, ISignalPlug
    {
        /// <summary>
        /// The mechanism used to route incoming data to the listening receiver.
        /// </summary>
        protected ReceiverBase Receiver { get; private set; }

        #region Constructors

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        public SignalPlug( string name, GenericEventHandler receiver ) :
            this( name, (string)null, receiver, null ) { }

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        public SignalPlug( string name, string userName, GenericEventHandler receiver ) :
            this( name, userName, receiver, null ) { }

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given intermediary
        /// receiver, and optionally the receiver
        /// </summary>
        /// <remarks>Use this method to provide an intermediary receiver when you want to 
        /// execute some other functionality (such as transactions) around the
        /// target receiver.</remarks>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        /// <param name="intermediaryReceiver">The intermediary receiver, if provided,
        /// is called INSTEAD of the given receiver.  Since it's passed the receiver, however,
        /// you can optionally invoke the receiver through the intermediary.</param>
        public SignalPlug( string name, string userName, GenericEventHandler receiver, GenericEventHandler<GenericEventHandler> intermediaryReceiver ) :
            base( name, userName )
        {
            // A null intermediary means the target receiver is called directly on every Receive.
            this.Receiver = new SignalReceiver( receiver, intermediaryReceiver );
        }

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        public SignalPlug( string name, GenericEventHandler<int> receiver, int index ) :
            this( name, (string)null, receiver, index, null ) { }

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        public SignalPlug( string name, string userName, GenericEventHandler<int> receiver, int index ) :
            this( name, userName, receiver, index, null ) { }

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given receiver
        /// </summary>
        /// <remarks>Use this method to provide an intermediary receiver when you want to 
        /// execute some other functionality (such as transactions) around the
        /// target receiver.</remarks>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        /// <param name="intermediaryReceiver">The intermediary receiver, if provided, 
        /// is called INSTEAD of the given receiver.  Since it's passed the receiver, however,
        /// you can optionally invoke the receiver through the intermediary.</param>
        public SignalPlug( string name, string userName, GenericEventHandler<int> receiver, int index, GenericEventHandler<GenericEventHandler<int>, int> intermediaryReceiver ) :
            base( name, userName )
        {
            // The index is fixed for the life of this plug so that several plugs can share one
            // receiver and still tell which plug fired.
            this.Receiver = new IndexedSignalReceiver( receiver, index, intermediaryReceiver );
        }

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given action
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="receiver">The action to invoke when this DataPlug is
        /// called</param>
        public SignalPlug( string name, CascadingAction receiver ) :
            this( name, (string)null, receiver ) { }

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given action
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The action to invoke when this DataPlug is
        /// called</param>
        public SignalPlug( string name, string userName, CascadingAction receiver ) :
            base( name, userName )
        {
            // Cascading actions take no intermediary; the action is always called directly.
            this.Receiver = new CascadingActionReceiver( receiver );
        }

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="receiver">The action to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        public SignalPlug( string name, CascadingAction<int> receiver, int index ) :
            this( name, (string)null, receiver, index ) { }

        /// <summary>
        /// Creates a SignalPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The action to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        public SignalPlug( string name, string userName, CascadingAction<int> receiver, int index ) :
            base( name, userName )
        {
            // No intermediary can be supplied here, and the index is passed unchanged on every
            // call.
            this.Receiver = new IndexedCascadingActionReceiver( receiver, index );
        }

        #endregion

        #region IDataPlug Members

        /// <summary>
        /// Gets the type of data this plug can accept; null for a signal plug
        /// </summary>
        public override Type DataType
        {
            get
            {
                // Null marks a signal plug; code that reads DataType must handle null instead of
                // expecting a type.
                return null;
            }
        }

        #endregion

        #region ISignalPlug Members

        /// <summary>
        /// Receive the data
        /// </summary>
        public virtual void Receive()
        {
            // A signal carries no payload; all routing, including any intermediary, happens in the
            // receiver.
            this.Receiver.Invoke();
        }

        #endregion

        #region Nested Class ReceiverBase

        /// <summary>
        /// Allows the receiver to be an action that takes one parameter without
        /// violating the type system
        /// </summary>
        [Serializable]
        protected abstract class ReceiverBase
        {
            /// <summary>
            /// Do not allow this object to be directly constructed; this will
            /// be done by our enclosing class.
            /// </summary>
            protected ReceiverBase() { }

            /// <summary>
            /// Invoke the receiver
            /// </summary>
            public abstract void Invoke();
        }
        #endregion

        #region Nested Class SignalReceiver
        /// <summary>
        /// The default receiver
        /// </summary>
        [Serializable]
        protected class SignalReceiver : ReceiverBase
        {
            /// <summary>
            /// Because this member is optionally assigned, it must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private GenericEventHandler m_receiver;

            /// <summary>
            /// Because this member is optionally assigned, it must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private GenericEventHandler<GenericEventHandler> m_intermediaryReceiver;


            /// <summary>
            /// Because these members are assigned after going through serialization and
            /// deserialization, they must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private DelegateInfo m_receiverInfo, m_intermediaryReceiverInfo;

            /// <summary>
            /// Constructs a new signal receiver.
            /// </summary>
            /// <param name="receiver">The message handler to the target node.
            /// </param>
            /// <param name="intermediaryReceiver">The message handler to the intermediary receiver.
            /// If non-null, this handler is called in preference to the message handler.</param>
            /// <remarks>This constructor is called by lambda functions.
            /// </remarks>
            public SignalReceiver( GenericEventHandler receiver, GenericEventHandler<GenericEventHandler> intermediaryReceiver )
            {
                // Only the target is required; a missing intermediary is allowed and checked on
                // every Invoke.
                DALLETRA.Common.ArgumentValidator.CheckForNullReference( receiver, "receiver" );
                m_receiver = receiver;
                m_intermediaryReceiver = intermediaryReceiver;
            }

            /// <summary>
            /// Invoke the receiver.
            /// </summary>
            public override void Invoke()
            {
                // When an intermediary exists it replaces the direct call, and the target runs
                // only if the intermediary invokes the delegate it is given.
                if ( m_intermediaryReceiver == null )
                {
                    m_receiver();
                }
                else
                {
                    m_intermediaryReceiver( m_receiver );
                }
            }

            /// <summary>
            /// Delegates are swapped for DelegateInfo before writing, so the delegates themselves
            /// are never written to the stream.
            /// </summary>
            [OnSerializing]
            private void OnSerializing( StreamingContext context )
            {
                m_receiverInfo = DelegateInfo.GetInfo( m_receiver );
                m_intermediaryReceiverInfo = DelegateInfo.GetInfo( m_intermediaryReceiver );
                // Nulling the fields keeps the delegates out of the stream; the info fields carry
                // them instead.
                m_receiver = null;
                m_intermediaryReceiver = null;
            }

            /// <summary>
            /// Rebuild from the info first and reset it afterwards; the reverse order would leave
            /// this live instance with null handlers.
            /// </summary>
            [OnSerialized]
            private void OnSerialized( StreamingContext context )
            {
                RecreateHandlers();
                m_receiverInfo = DelegateInfo.Default;
                m_intermediaryReceiverInfo = DelegateInfo.Default;
            }

            /// <summary>
            /// A freshly read object holds only the info, so the handlers must be rebuilt before
            /// the first Invoke.
            /// </summary>
            [OnDeserialized]
            private void OnDeserialized( StreamingContext context )
            {
                RecreateHandlers();
            }

            /// <summary>
            /// Only null fields are recreated; delegates already present are kept as they are.
            /// </summary>
            private void RecreateHandlers()
            {
                if ( m_receiver == null )
                {
                    m_receiver = DelegateInfo.CreateDelegate<GenericEventHandler>( m_receiverInfo );
                }
                if ( m_intermediaryReceiver == null )
                {
                    m_intermediaryReceiver = DelegateInfo.CreateDelegate<GenericEventHandler<GenericEventHandler>>( m_intermediaryReceiverInfo );
                }
            }
        }
        #endregion

        #region Nested Class IndexedSignalReceiver
        /// <summary>
        /// A receiver that also carries an index, thereby enabling several plugs
        /// of the same type to forward to the same receiver and to be able to 
        /// identify themselves.
        /// </summary>
        [Serializable]
        protected class IndexedSignalReceiver : ReceiverBase
        {

            /// <summary>
            /// Because this member is optionally assigned, it must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private GenericEventHandler<int> m_receiver;

            /// <summary>
            /// Because this member is optionally assigned, it must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private GenericEventHandler<GenericEventHandler<int>, int> m_intermediaryReceiver;

            /// <summary>
            /// Since this member can never be null, we can never need to serialize it, so
            /// we do not need to opt to not serialize it, or handle the case that it is missing.
            /// </summary>
            private int m_index;

            /// <summary>
            /// Because these members are assigned after going through serialization and
            /// deserialization, they must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private DelegateInfo m_receiverInfo, m_intermediaryReceiverInfo;
            /// <summary>
            /// Constructs a new default receiver.
            /// </summary>
            /// <param name="receiver">The message handler to the target node.
            /// </param>
            /// <param name="index">The numeric value passed to the target node, infomring it
            /// which plug was called.</param>
            /// <param name="intermediaryReceiver">The message handler to the intermediary receiver.
            /// If non-null, this handler is called in preference to the message handler.</param>
            /// <remarks>This constructor is called by lambda functions.
            /// </remarks>
            public IndexedSignalReceiver( GenericEventHandler<int> receiver, int index, GenericEventHandler<GenericEventHandler<int>, int> intermediaryReceiver )
            {
                // The index is not validated; any int is passed through to the receiver as given.
                DALLETRA.Common.ArgumentValidator.CheckForNullReference( receiver, "receiver" );
                m_receiver = receiver;
                m_index = index;
                m_intermediaryReceiver = intermediaryReceiver;
            }

            /// <summary>
            /// Invoke the receiver.
            /// </summary>
            public override void Invoke()
            {
                // The intermediary, when present, receives the target delegate and the index and
                // decides whether to call it.
                if ( m_intermediaryReceiver == null )
                {
                    m_receiver( m_index );
                }
                else
                {
                    m_intermediaryReceiver( m_receiver, m_index );
                }
            }

            /// <summary>
            /// The int index is serialized with the object; only the delegates are swapped out for
            /// their info.
            /// </summary>
            [OnSerializing]
            private void OnSerializing( StreamingContext context )
            {
                m_receiverInfo = DelegateInfo.GetInfo( m_receiver );
                m_intermediaryReceiverInfo = DelegateInfo.GetInfo( m_intermediaryReceiver );
                m_receiver = null;
                m_intermediaryReceiver = null;
            }

            /// <summary>
            /// Rebuild before resetting the info so this instance keeps working after it has been
            /// written.
            /// </summary>
            [OnSerialized]
            private void OnSerialized( StreamingContext context )
            {
                RecreateHandlers();
                m_receiverInfo = DelegateInfo.Default;
                m_intermediaryReceiverInfo = DelegateInfo.Default;
            }

            /// <summary>
            /// The index is restored by the formatter; only the delegates need rebuilding.
            /// </summary>
            [OnDeserialized]
            private void OnDeserialized( StreamingContext context )
            {
                RecreateHandlers();
            }

            /// <summary>
            /// Fields that survived serialization are left alone; only missing delegates are
            /// recreated.
            /// </summary>
            private void RecreateHandlers()
            {
                if ( m_receiver == null )
                {
                    m_receiver = DelegateInfo.CreateDelegate<GenericEventHandler<int>>( m_receiverInfo );
                }
                if ( m_intermediaryReceiver == null )
                {
                    m_intermediaryReceiver = DelegateInfo.CreateDelegate<GenericEventHandler<GenericEventHandler<int>, int>>( m_intermediaryReceiverInfo );
                }
            }
        }
        #endregion

        #region Nested Class CascadingActionReceiver
        /// <summary>
        /// Allows the receiver to be an action that takes one parameter without
        /// violating the type system
        /// </summary>
        [Serializable]
        protected class CascadingActionReceiver : ReceiverBase
        {
            /// <summary>
            /// Since this member can never be null, we can never need to serialize it, so
            /// we do not need to opt to not serialize it, or handle the case that it is missing.
            /// </summary>
            private CascadingAction m_receiver;

            /// <summary>
            /// Constructs a generic receiver that does not carry an index
            /// </summary>
            /// <param name="receiver">The action to pass the data to</param>
            public CascadingActionReceiver( CascadingAction receiver )
            {
                // The parameter name reported on failure is "action", not "receiver".
                DALLETRA.Common.ArgumentValidator.CheckForNullReference( receiver, "action" );
                this.m_receiver = receiver;
            }

            /// <summary>
            /// Invokes the receiver
            /// </summary>
            public override void Invoke()
            {
                // This receiver has no serialization hooks, so the action is serialized as a plain
                // delegate field.
                this.m_receiver.Invoke();
            }
        }
        #endregion

        #region Nested Class IndexedCascadingActionReceiver
        /// <summary>
        /// Allows the receiver to be an action that takes one parameter without
        /// violating the type system, and carries an identifier that enables several
        /// plugs to use the same receiver and distinguish themselves.
        /// </summary>
        [Serializable]
        protected class IndexedCascadingActionReceiver : ReceiverBase
        {

            /// <summary>
            /// Since this member can never be null, we can never need to serialize it, so
            /// we do not need to opt to not serialize it, or handle the case that it is missing.
            /// </summary>
            private CascadingAction<int> m_receiver;

            /// <summary>
            /// Since this member can never be null, we can never need to serialize it, so
            /// we do not need to opt to not serialize it, or handle the case that it is missing.
            /// </summary>
            private int m_index;

            /// <summary>
            /// Constructs a generic receiver that carries an index.
            /// </summary>
            /// <param name="receiver">The action to pass the data to</param>
            /// <param name="index">The integer value to pass to the action with the data</param>
            public IndexedCascadingActionReceiver( CascadingAction<int> receiver, int index )
            {
                // The parameter name reported on failure is "action", not "receiver".
                DALLETRA.Common.ArgumentValidator.CheckForNullReference( receiver, "action" );
                m_receiver = receiver;
                m_index = index;
            }

            /// <summary>
            /// Invokes the receiver.
            /// </summary>
            public override void Invoke()
            {
                // The stored index is the only argument; cascading actions have no intermediary
                // path.
                m_receiver.Invoke( m_index );
            }
        }
        #endregion
    }
}
