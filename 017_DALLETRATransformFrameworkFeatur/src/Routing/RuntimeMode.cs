namespace DALLETRA.TransformFramework.Features.Routing
{
    using DALLETRA.Events;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Attributes;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.TransformFramework.Server.Services;
    using System;

    /// <summary>
    /// Represents a software component that routes data flow based on whether
    /// or not the current session is a batch process.
    /// </summary>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_RuntimeMode", DescriptionKey = "Description_RuntimeMode", TagKeys = new[] { "Tags_Interactive", "Tags_Batch", "Tags_Debug" })]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_RuntimeMode_In")]
    [FeatureConnectorDescription("Interactive", typeof(TextResources), "FCD_RuntimeMode_Interactive")]
    [FeatureConnectorDescription("Batch", typeof(TextResources), "FCD_RuntimeMode_Batch")]
    [FeatureCategory(typeof(TextResources), "Category_Routing")]
    public class RuntimeMode : ConnectorHost
    {
        /// <summary>
        /// Stores the interactive output socket.
        /// </summary>
        [NonSerialized]
        private ISocket m_interactiveSocket;

        /// <summary>
        /// Stores the batch output socket.
        /// </summary>
        [NonSerialized]
        private ISocket m_batchSocket;

        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimeMode"/> class.
        /// </summary>
        public RuntimeMode()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RuntimeMode"/> class.
        /// </summary>
        /// <param name="name">The name of the instance.</param>
        public RuntimeMode(string name)
            : base(name)
        { }

        /// <summary>
        /// Creates plugs that the component supports by default.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            // The base plugs are added first. "In" matches the FeatureConnectorDescription name on
            // the class.
            base.AddDefaultPlugs();
            AddPlug("In", In);
        }

        /// <summary>
        /// Creates the default sockets.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            // These socket names must match the ones looked up in InteractiveSocket and
            // BatchSocket.
            AddSocket("Interactive");
            AddSocket("Batch");
        }

        /// <summary>
        /// Gets the interactive socket.
        /// </summary>
        private ISocket InteractiveSocket
        {
            get
            {
                // The socket is looked up once and then cached. The field is not serialized, so
                // after deserialization it is null and the lookup runs again.
                return m_interactiveSocket ?? (m_interactiveSocket = GetSocketByName("Interactive"));
            }
        }

        /// <summary>
        /// Gets the batch socket.
        /// </summary>
        private ISocket BatchSocket
        {
            get
            {
                return m_batchSocket ?? (m_batchSocket = GetSocketByName("Batch"));
            }
        }

        /// <summary>
        /// Triggers data through the appropriate socket.
        /// </summary>
        protected virtual void In()
        {
            ICallbackRelayer callbackRelayer = GetCallbackRelayer();
            // Only ClientMode.Interactive goes to the Interactive socket. Every other client mode,
            // including any added later, is routed to Batch.
            ISocket socket = callbackRelayer.ClientMode == ClientMode.Interactive ? InteractiveSocket : BatchSocket;
            TriggerSocket(socket);
        }
    }
}
