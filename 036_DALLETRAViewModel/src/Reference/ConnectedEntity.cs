using System;

namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// Sets a count of the number of connections between an 'other' entity and
    /// the calling entity, without specifying the direction of connection.
    /// </summary>
    public struct ConnectedEntity
    {
        /// <summary>
        /// An object with which a connection count is associated.
        /// </summary>
        public ILocatable Other { get; set; }

        /// <summary>
        /// A count of the number of connections between the other structure's object and
        /// the calling entity, without specifying the direction of connections.
        /// </summary>
        public Int32 ConnectionCount { get; set; }
    }
}
