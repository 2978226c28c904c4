/*
 * Passes each value of T from "In" to "Out" only while the inherited IsClosed is true. Values
 * arriving at any other time are dropped, not queued.
 */
using System;

using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    [FeatureAttribute(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_DataSwitch", DescriptionKey = "Description_DataSwitch")]
    [GenericParameter("T", typeof(TextResources), "GPD_DataSwitch_T")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_DataSwitch_In")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_DataSwitch_Out")]
    [Serializable]
    public class DataSwitch<T>
        : SwitchBase
    {
        [NonSerialized]
        private ISocket m_outSocket;

        public DataSwitch()
        { }

        public DataSwitch(String name)
            : base(name)
        { }

        protected override void AddDefaultPlugs()
        {
            // Registered before the base plugs, so In is added ahead of whatever SwitchBase adds.
            AddPlug("In", new GenericEventHandler<T>(In));
            base.AddDefaultPlugs();
        }

        protected override void AddDefaultSockets()
        {
            AddSocket<T>("Out");
            base.AddDefaultSockets();
        }

        protected virtual void In(T data)
        {
            // The state is checked separately for each value; nothing is remembered from earlier
            // values.
            if (IsClosed)
            {
                TriggerSocket(OutSocket, data);
            }
        }

        protected ISocket OutSocket
        {
            get
            {
                // The socket is cached on first use. Because m_outSocket is non-serialized, a
                // deserialized instance looks it up again.
                if (m_outSocket == null)
                {
                    // Get the out socket explicitly by name. This will avoid anyone else adding new sockets
                    // that will mock up as the out socket.
                    m_outSocket = GetSocketByName("Out");
                }
                return m_outSocket;
            }
        }
    }
}
