using System;
using System.Runtime.Serialization;

using DALLETRA.Events;
using DALLETRA.Filters;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Extensions;

namespace DALLETRA.TransformFramework.Connections
{
    /// <summary>
    /// A <see cref="Plug"/> which is designed to accept a data-carrying payload.  The
    /// data payload is expected to be the same type as this DataPlug.  Derived
    /// implementations may provide other mechansims that automatically convert
    /// the incoming datatype into the datatype originally advertised by the DataPlug.
    /// </summary>
    /// <typeparam name="T">The datatype which defines this DataPlug</typeparam>
    [Serializable]
    public class DataPlug<T> : Plug, IDataPlug<T>
    {
        /// <summary>
        /// The mechanism used to route incoming data to the listening receiver.
        /// </summary>
        protected ReceiverBase Receiver { get; private set; }

        #region Constructors

        /// <summary>
        /// Creates a DataPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        public DataPlug( string name, GenericEventHandler<T> receiver ) :
            this( name, (string)null, receiver, null ) { }

        /// <summary>
        /// Creates a DataPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        public DataPlug( string name, string userName, GenericEventHandler<T> receiver ) :
            this( name, userName, receiver, null ) { }

        /// <summary>
        /// Creates a DataPlug with the given name that invokes the given intermediary
        /// receiver, and optionally the receiver
        /// </summary>
        /// <remarks>Use this method to provide an intermediary receiver when you want to
        /// execute some other functionality (such as transactions) around some target
        /// message handler.</remarks>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        /// <param name="intermediaryReceiver">The intermediary receiver, if provided, is
        /// called INSTEAD of the given receiver.  Since it's passed the receiver, however,
        /// you can optionally invoke the receiver through the intermediary.</param>
        public DataPlug( string name, string userName, GenericEventHandler<T> receiver, GenericEventHandler<GenericEventHandler<T>, T> intermediaryReceiver ) :
            base( name, userName )
        {
            // Both handlers are held by the receiver object, so a null intermediary simply means
            // the target receiver is called directly on every Receive.
            this.Receiver = new DataReceiver( receiver, intermediaryReceiver );
        }

        /// <summary>
        /// Creates a DataPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        public DataPlug( string name, GenericEventHandler<T, int> receiver, int index ) :
            this( name, (string)null, receiver, index, null ) { }

        /// <summary>
        /// Creates a DataPlug with the given name that invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        public DataPlug( string name, string userName, GenericEventHandler<T, int> receiver, int index ) :
            this( name, userName, receiver, index, null ) { }

        /// <summary>
        /// Creates a DataPlug with the given name that invokes the given intermediary
        /// receiver, and optionally the receiver
        /// </summary>
        /// <remarks>Use this method to provide an intermediary receiver when you
        /// want to execute some other functionality (such as transactions) around
        /// some target message handler.</remarks>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The message handler to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        /// <param name="intermediaryReceiver">The intermediary receiver, if provided,
        /// is called INSTEAD of the given receiver.  Since it's passed the receiver, however,
        /// you can optionally invoke the receiver through the intermediary.</param>
        public DataPlug( string name, string userName, GenericEventHandler<T, int> receiver, int index, GenericEventHandler<GenericEventHandler<T, int>, T, int> intermediaryReceiver ) :
            base( name, userName )
        {
            // The index is fixed for the life of this plug; several plugs built with different
            // indexes can share one receiver method and still tell which plug fired.
            this.Receiver = new IndexedDataReceiver( receiver, index, intermediaryReceiver );
        }

        /// <summary>
        /// Creates a DataPlug with the given name that invokes the given action
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="receiver">The action to invoke when this DataPlug is
        /// called</param>
        public DataPlug( string name, CascadingAction<T> receiver ) :
            this( name, (string)null, receiver ) { }

        /// <summary>
        /// Creates a DataPlug with the given name that invokes the given action
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The action to invoke when this DataPlug is
        /// called</param>
        public DataPlug( string name, string userName, CascadingAction<T> receiver ) :
            base( name, userName )
        {
            // Cascading actions get no intermediary, so nothing can be wrapped around them; the
            // action is always invoked directly.
            this.Receiver = new CascadingActionReceiver( receiver );
        }

        /// <summary>
        /// Creates a named DataPlug which invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="receiver">The action to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        public DataPlug( string name, CascadingAction<T, int> receiver, int index ) :
            this( name, (string)null, receiver, index ) { }

        /// <summary>
        /// Creates a named DataPlug which invokes the given receiver
        /// </summary>
        /// <param name="name">The name of the DataPlug</param>
        /// <param name="userName">The user name of the DataPlug</param>
        /// <param name="receiver">The action to invoke when this DataPlug is
        /// called</param>
        /// <param name="index">The numeric value to give the receiver that indicates
        /// which plug was called</param>
        public DataPlug( string name, string userName, CascadingAction<T, int> receiver, int index ) :
            base( name, userName )
        {
            // As with the plain action receiver, no intermediary can be supplied here, and the
            // index is passed unchanged on every call.
            this.Receiver = new IndexedCascadingActionReceiver( receiver, index );
        }

        #endregion

        #region IDataPlug Members

        /// <summary>
        /// Gets the type of data this plug can accept
        /// </summary>
        public override Type DataType
        {
            get
            {
                // Pipes and callers compare against this to pick a converter, so it must stay the
                // declared type parameter rather than the runtime type of any received value.
                return typeof( T );
            }
        }

        #endregion

        #region IDataPlug<T> Members

        /// <summary>
        /// Receive the data
        /// </summary>
        public virtual void Receive( T data )
        {
            // All routing decisions, including whether an intermediary runs, live in the receiver;
            // overriding this method bypasses them unless the base is called.
            this.Receiver.Invoke( data );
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
            /// Invoke the receiver with the data
            /// </summary>
            /// <param name="data">The data to pass to the target receiver</param>
            public abstract void Invoke( T data );
        }
        #endregion

        #region Nested Class DataReceiver
        /// <summary>
        /// The default receiver
        /// </summary>
        [Serializable]
        protected class DataReceiver : ReceiverBase
        {
            /// <summary>
            /// Because this member is optionally assigned, it must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private GenericEventHandler<T> m_receiver;

            /// <summary>
            /// Because this member is optionally assigned, it must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private GenericEventHandler<GenericEventHandler<T>, T> m_intermediaryReceiver;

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
            /// <param name="intermediaryReceiver">The message handler to the intermediary receiver.
            /// If non-null, this handler is called in preference to the message handler.</param>
            /// <remarks>This constructor is called by lambda functions.
            /// </remarks>
            public DataReceiver( GenericEventHandler<T> receiver, GenericEventHandler<GenericEventHandler<T>, T> intermediaryReceiver )
            {
                // Only the target is required; a missing intermediary is legal and is checked for
                // on every Invoke instead.
                DALLETRA.Common.ArgumentValidator.CheckForNullReference( receiver, "receiver" );
                m_receiver = receiver;
                m_intermediaryReceiver = intermediaryReceiver;
            }

            /// <summary>
            /// Invoke the receiver with the provided <paramref name="data"/>.
            /// </summary>
            /// <param name="data">The data to pass to the target.</param>
            public override void Invoke( T data )
            {
                // When an intermediary exists it replaces the direct call entirely, so the target
                // runs only if the intermediary chooses to invoke the delegate it is handed.
                if ( m_intermediaryReceiver == null )
                {
                    m_receiver( data );
                }
                else
                {
                    m_intermediaryReceiver( m_receiver, data );
                }
            }

            /// <summary>
            /// Delegates are swapped for DelegateInfo before the formatter walks the fields, so the
            /// live delegates themselves are never written to the stream.
            /// </summary>
            [OnSerializing]
            private void OnSerializing( StreamingContext context )
            {
                m_receiverInfo = DelegateInfo.GetInfo( m_receiver );
                m_intermediaryReceiverInfo = DelegateInfo.GetInfo( m_intermediaryReceiver );
                // Nulling the fields is what keeps the delegates out of the stream; the info
                // fields carry them instead.
                m_receiver = null;
                m_intermediaryReceiver = null;
            }

            /// <summary>
            /// After writing, this same in-memory instance must keep working, so the delegates are
            /// rebuilt from the info and the info is reset.
            /// </summary>
            [OnSerialized]
            private void OnSerialized( StreamingContext context )
            {
                // This must run before the info fields are reset, because it reads them; swapping
                // the two steps would leave the handlers null.
                RecreateHandlers();
                m_receiverInfo = DelegateInfo.Default;
                m_intermediaryReceiverInfo = DelegateInfo.Default;
            }

            /// <summary>
            /// A freshly read object has only the info fields filled, so the delegates must be
            /// rebuilt before the first Invoke.
            /// </summary>
            [OnDeserialized]
            private void OnDeserialized( StreamingContext context )
            {
                RecreateHandlers();
            }

            /// <summary>
            /// Only null fields are rebuilt, so a delegate that is already present is never
            /// replaced. A null intermediary round-trips as whatever CreateDelegate returns for the
            /// info taken from null.
            /// </summary>
            private void RecreateHandlers()
            {
                if ( m_receiver == null )
                {
                    m_receiver = DelegateInfo.CreateDelegate<GenericEventHandler<T>>( m_receiverInfo );
                }
                if ( m_intermediaryReceiver == null )
                {
                    m_intermediaryReceiver = DelegateInfo.CreateDelegate<GenericEventHandler<GenericEventHandler<T>, T>>( m_intermediaryReceiverInfo );
                }
            }
        }
        #endregion

        #region Nested Class IndexedDataReceiver
        /// <summary>
        /// A receiver that also carries an index, thereby enabling several plugs
        /// of the same type to forward to the same receiver and to be able to 
        /// identify themselves.
        /// </summary>
        [Serializable]
        protected class IndexedDataReceiver : ReceiverBase
        {
            /// <summary>
            /// Because this member is optionally assigned, it must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private GenericEventHandler<T, int> m_receiver;

            /// <summary>
            /// Because this member is optionally assigned, it must be decorated with the
            /// OptionalField attribute (FXCop does not recognize this, however.)
            /// </summary>
            [OptionalField]
            private GenericEventHandler<GenericEventHandler<T, int>, T, int> m_intermediaryReceiver;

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
            public IndexedDataReceiver( GenericEventHandler<T, int> receiver, int index, GenericEventHandler<GenericEventHandler<T, int>, T, int> intermediaryReceiver )
            {
                // The index is not checked; any int, including negative values and zero, is passed
                // through as given.
                DALLETRA.Common.ArgumentValidator.CheckForNullReference( receiver, "receiver" );
                m_receiver = receiver;
                m_index = index;
                m_intermediaryReceiver = intermediaryReceiver;
            }

            /// <summary>
            /// Invoke the receiver with the provided <paramref name="data"/> at the preconfigured index.
            /// </summary>
            /// <param name="data">The data to pass to the target.</param>
            public override void Invoke( T data )
            {
                // Same rule as the unindexed receiver: the intermediary, when present, receives
                // the target delegate and the index and decides whether to call it.
                if ( m_intermediaryReceiver == null )
                {
                    m_receiver( data, m_index );
                }
                else
                {
                    m_intermediaryReceiver( m_receiver, data, m_index );
                }
            }

            /// <summary>
            /// The index is an int and is serialized with the object; only the two delegate fields
            /// need this swap.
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
            /// Rebuild first, then reset the info, so the live object is usable again after it has
            /// been written.
            /// </summary>
            [OnSerialized]
            private void OnSerialized( StreamingContext context )
            {
                RecreateHandlers();
                m_receiverInfo = DelegateInfo.Default;
                m_intermediaryReceiverInfo = DelegateInfo.Default;
            }

            /// <summary>
            /// The index is already restored by the formatter; only the delegates need rebuilding
            /// here.
            /// </summary>
            [OnDeserialized]
            private void OnDeserialized( StreamingContext context )
            {
                RecreateHandlers();
            }

            /// <summary>
            /// Fields that survived serialization are left alone; only missing delegates are
            /// recreated from their info.
            /// </summary>
            private void RecreateHandlers()
            {
                if ( m_receiver == null )
                {
                    m_receiver = DelegateInfo.CreateDelegate<GenericEventHandler<T, int>>( m_receiverInfo );
                }
                if ( m_intermediaryReceiver == null )
                {
                    m_intermediaryReceiver = DelegateInfo.CreateDelegate<GenericEventHandler<GenericEventHandler<T, int>, T, int>>( m_intermediaryReceiverInfo );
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
            private CascadingAction<T> m_receiver;

            /// <summary>
            /// Constructs a generic receiver that does not carry an index
            /// </summary>
            /// <param name="receiver">The action to pass the data to</param>
            public CascadingActionReceiver( CascadingAction<T> receiver )
            {
                // The parameter name reported on failure is "action", not "receiver".
                DALLETRA.Common.ArgumentValidator.CheckForNullReference( receiver, "action" );
                this.m_receiver = receiver;
            }

            /// <summary>
            /// Invokes the receiver with the data
            /// </summary>
            /// <param name="data">The data to pass to the receiver</param>
            public override void Invoke( T data )
            {
                // Unlike the handler receivers, this one has no serialization hooks, so the action
                // is serialized as a plain delegate field.
                this.m_receiver.Invoke( data );
            }
        }
        #endregion

        #region Nested Class IndexedCascadingActionReceiver
        /// <summary>
        /// Allows the receiver to be an action that takes a parameter without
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
            private CascadingAction<T, int> m_receiver;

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
            public IndexedCascadingActionReceiver( CascadingAction<T, int> receiver, int index )
            {
                // The parameter name reported on failure is "action", not "receiver".
                DALLETRA.Common.ArgumentValidator.CheckForNullReference( receiver, "action" );
                m_receiver = receiver;
                m_index = index;
            }

            /// <summary>
            /// Invokes the receiver with the data
            /// </summary>
            /// <param name="data">The data to pass to the receiver</param>
            public override void Invoke( T data )
            {
                // The stored index is passed on every call; there is no intermediary path for
                // cascading actions.
                m_receiver.Invoke( data, m_index );
            }
        }
        #endregion
    }
}
