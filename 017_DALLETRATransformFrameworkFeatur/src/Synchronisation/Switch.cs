using System;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    /// <summary>
    ///   Basic switch that provides IsClosed property and Open, Close, Toggle plugs to configure the switch state and In plug.
    /// </summary>
    [FeatureAttribute(TemplateNameKey = "Template_Switch", DescriptionKey = "Description_Switch", UserFacing = true, ResourceType = typeof(TextResources))]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_Switch_Out")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_Switch_In")]
    [Serializable]
    public class Switch : SwitchBase
    {
        #region Construction

        /// <summary>
        ///   Creates a new switch instance
        /// </summary>
        public Switch()
            : base()
        {
        }

        /// <summary>
        ///   Creates a new switch instance
        /// </summary>
        /// <param name="name"> 
        ///   The name of this switch instance 
        /// </param>
        public Switch(string name)
            : base(name)
        {
        }

        #endregion

        #region Connector Hookup

        /// <summary>
        ///   Adds the standard plug for switch.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            // In is added before the base plugs, so it precedes Open, Close and Toggle in the plug
            // list.
            AddPlug("In", new GenericEventHandler(this.In));

            base.AddDefaultPlugs();
        }

        /// <summary>
        ///   Adds the standard socket for switch.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            AddSocket("Out");
            base.AddDefaultSockets();
        }

        #endregion

        /// <summary>
        ///   Passes the input through to the Out socket when the switch is closed
        /// </summary>
        protected virtual void In()
        {
            // While the switch is open the signal is dropped, not queued.
            if (this.IsClosed)
            {
                TriggerSocket(this.OutSocket);
            }
        }

        #region Connectors

        /// <summary>
        ///   Gets the Out socket.
        /// </summary>
        protected ISocket OutSocket
        {
            get
            {
                if (m_outSocket == null)
                {
                    // The socket is looked up lazily because the cached reference is not
                    // serialized and is null after deserialization.
                    m_outSocket = GetSocketByName("Out");
                }
                return m_outSocket;
            }
        }

        #endregion

        /// <summary>
        /// Not serialized; the getter above refills it by name on first use.
        /// </summary>
        [NonSerialized]
        private ISocket m_outSocket;
    }
}
