namespace DALLETRA.TransformFramework.Features.Routing
{
    using System;
    using Attributes;
    using Common.Attributes;
    using Resources;
    using Server;

    /// <summary>
    /// Enables an event to be triggered more than once.
    /// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_Routing")]
    [FeatureConnectorDescription("In", typeof(TextResources),
        "FCD_Repeater_In")]
    [FeatureConnectorDescription("Out", typeof(TextResources),
        "FCD_Repeater_Out")]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_Repeater",
        DescriptionKey = "Description_Repeater"
        )]
    public sealed class Repeater : ConnectorHost
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Repeater"/> class.
        /// </summary>
        public Repeater()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Repeater"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public Repeater(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Adds plugs to this feature.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            // Each signal on "In" fires "Out" once, so wiring several sources into "In" repeats
            // the event for each.
            AddPlug("In", In);
        }

        /// <summary>
        /// Adds sockets to this feature.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            AddSocket("Out");
        }

        /// <summary>
        /// The "Out" socket.
        /// </summary>
        private ISocket OutSocket
        {
            get
            {
                if (m_outSocket == null)
                {
                    // Looked up lazily and cached because the field is not serialized and is null
                    // again after deserialization.
                    m_outSocket = GetSocketByName("Out");
                }
                return m_outSocket;
            }
        }
        /// <summary>
        /// Sockets belong to the live feature graph, so the cached reference must not be persisted
        /// with the feature.
        /// </summary>
        [NonSerialized]
        private ISocket m_outSocket;

        /// <summary>
        /// Triggers the "Out" socket.
        /// </summary>
        private void In() 
        {
            TriggerSocket(OutSocket);
        }
    }
}
