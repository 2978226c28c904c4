using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Provides data for the 
    /// <see cref="IConnectable.Connected"/> and <see cref="IConnectable.Disconnected"/> events.
    /// </summary>
    [Serializable]
    public class ConnectableEventArgs : EventArgs
    {
        /// <summary>
        /// Gets/sets the partnering connector.
        /// </summary>
        public IConnector Connector { get; set; }
        /// <summary>
        /// Gets/sets the position in the partnering host's
        /// components collection from where the connector was removed.
        /// </summary>
        public int FromPosition { get; set; }
        /// <summary>
        /// Gets/sets the position in the partnering host's 
        /// components collection where the connector was last moved to.
        /// </summary>
        public int ToPosition { get; set; }
    }
}
