using System;
using System.Runtime.Serialization;

namespace DALLETRA.Common
{
    /// <summary>
    /// Provides an object that can be used to coordinate synchronous access to extended object state, where a restorative process such as serialisation is required and uses a null-state constructor.
    /// </summary>
    [Serializable]
    public class SyncCoordinator        
    {
        /// <summary>
        /// A flag set to true when the non-serialised state has been initialised.
        /// </summary>
        [NonSerialized]
        private bool m_nonSerialisedStateInitialised;

        /// <summary>
        /// A flag set to true when the instantiation method is called by the null-state constructor.
        /// </summary>
        [NonSerialized]
        private bool m_baseInstantiateCalled;

        /// <summary>
        /// A flag set to true when this class has been instantiated, or false if it hasn't.
        /// </summary>
        [NonSerialized]
        private bool m_instantiated;
        
        /// <summary>
        /// An object which provides a reference to some common state needed to be synchronised across asynchronous operations. Initialised by <see cref="InitialiseNonSerialisedState"/>.
        /// </summary>
        [NonSerialized]
        private object m_syncLock;

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        protected SyncCoordinator()
        {
            // Non-serialised state is built first so that overrides of Instantiate can already use
            // SyncLock.
            PerformNonSerialisedStateInitialisation();
            PerformInstantiation();
        }                                        

        /// <summary>
        /// Called by a serialisation routine before deserialisation is started as to perform non-serialised state initialisation.
        /// </summary>
        /// <param name="context">The context associated with the serialisation operation.</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Deserialisation skips the constructor, so the lock must be rebuilt here before
            // fields are restored; Instantiate is not rerun on this path.
            PerformNonSerialisedStateInitialisation();
        }

        /// <summary>
        /// Performs initialisation of non-serialised state, and also ensure the initialisation completed.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown if non-serialised state is invalid after initialisation.</exception>
        private void PerformNonSerialisedStateInitialisation()
        {
            // Reset before the call so the flag can only be true if the base override ran this
            // time.
            m_nonSerialisedStateInitialised = false;
            
            InitialiseNonSerialisedState();

            // Catches an override that forgot to call the base method, which would leave SyncLock
            // null.
            if (!m_nonSerialisedStateInitialised)
            {
                throw new InvalidOperationException(string.Format("The non-serialised state of this {0} is invalid.  Make sure that base.InitialiseNonSerialisedState() is called when overriding this method.", GetType().Name));                
            }
        }

        /// <summary>
        /// Initialises any state that does not get serialised.
        /// </summary>
        protected virtual void InitialiseNonSerialisedState()
        {
            m_syncLock = new object();
            m_nonSerialisedStateInitialised = true;
        }        

        /// <summary>
        /// Peforms instantiation of this class, also ensuring instantiation completes properly.
        /// </summary>
        /// <exception cref="System.InvalidOperationException">Thrown if this object failed to instantiate properly.</exception>
        private void PerformInstantiation()
        {
            // Both flags are reset so that a missing base call is detected and Instantiated reads
            // false while Instantiate runs.
            m_baseInstantiateCalled = false;
            Instantiated = false;
            Instantiate();

            if (!m_baseInstantiateCalled)
            {
                throw new InvalidOperationException(string.Format("This {0} has not been properly instantiated.  Make sure that base.Instantiate() is called when overriding this method.", GetType().Name));
            }

            // Only reached when the base Instantiate ran; a throw above leaves Instantiated false.
            Instantiated = true;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has been instantiated; it will be false if it has not.
        /// </summary>
        protected bool Instantiated
        {
            get { return m_instantiated; }
            private set { m_instantiated = value; }
        }

        /// <summary>
        /// Handles initialisation of any state that must be created once the non-serialised state is initialised.
        /// </summary>
        /// <remarks>
        /// The class constructor calls this method after <see cref="PerformNonSerialisedStateInitialisation"/> has completed.
        /// 
        /// This method must call core implementation.
        /// </remarks>
        protected virtual void Instantiate()
        {
            m_baseInstantiateCalled = true;            
        }

        /// <summary>
        /// Gets the synchronisation lock protecting the state in this object.
        /// </summary>
        protected object SyncLock
        {
            get { return m_syncLock; }
        }
    }
}
