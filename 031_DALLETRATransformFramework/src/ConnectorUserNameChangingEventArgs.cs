using System;

using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework
{
    /// <summary>
    /// This class contains the same information as a <see cref="ValueChangingEventArgs&lt;String&gt;"/>,
    /// however it also exposes the connector whose user name changes.
    /// </summary>
    [Serializable]
    public class ConnectorUserNameChangingEventArgs : ValueChangingEventArgs<String>
    {
        /// <summary>
        /// This holds the connector that raised the name change, alongside the inherited original
        /// and new names.
        /// </summary>
        private IConnector m_connector;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorUserNameChangingEventArgs"/> class.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="originalName">The original name.</param>
        /// <param name="newName">The new name.</param>
        public ConnectorUserNameChangingEventArgs(IConnector connector,String originalName,String newName)
            :base(originalName,newName)
        {
            // The connector is set through the protected setter. Outside code can only read it,
            // while subclasses can reassign it.
            Connector = connector;
        }

        /// <summary>
        /// Gets the connector whose user name changes.
        /// </summary>
        public IConnector Connector
        {
            get { return m_connector; }
            protected set { m_connector = value; }
        }
    }
}
