using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// Provides information about the connector user name that has changed.
    /// </summary>
    [Serializable]
    public class ConnectorUserNameChangedEventArgs : ValueChangedEventArgs<string>
    {
        /// <summary>
        /// Initialises a new <see cref="ConnectorUserNameChangedEventArgs"/>.
        /// </summary>
        public ConnectorUserNameChangedEventArgs(IConnector connector, string oldName, string newName)
            : base(oldName, newName)
        {
            // Connector is stored without a null check. The old and new names are kept by the base
            // class, and derived args may replace Connector through the protected setter.
            Connector = connector;
        }

        /// <summary>
        /// Gets the connector that changed.
        /// </summary>
        public IConnector Connector { get; protected set; }
    }
}
