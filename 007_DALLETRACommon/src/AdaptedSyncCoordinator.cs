using System;

namespace DALLETRA.Common
{
    /// <summary>
    /// A class that exposes the sync lock of the parent so it doesn't have to be exposed on the parent type (and run into inheritance/sealing/serialisation problems with implementing this locking scheme).
    /// </summary>
    [Serializable]
    public sealed class AdaptedSyncCoordinator : SyncCoordinator
    {
        /// <summary>
        /// Creates a new instance of the adapted sync coordinator.
        /// </summary>
        public AdaptedSyncCoordinator()
        {
        }

        /// <summary>
        /// Gets the sync lock provided by the parent.
        /// </summary>
        public object SyncLock
        {
            // Public wrapper over the protected lock so an owner can hold the coordinator as a
            // field and share its lock.
            get { return base.SyncLock; }
        }
    }
}
