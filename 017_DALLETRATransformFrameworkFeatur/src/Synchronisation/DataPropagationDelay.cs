using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    /// <summary>
    /// Passes any incoming data on to the output socket after the set delay.
    /// </summary>
    [Serializable]
    [Feature(TemplateNameKey = "Template_DataPropagationDelay", DescriptionKey = "Description_DataPropagationDelay", ResourceType = typeof(TextResources), TagKeys = new string[] { "Tags_Wait", "Tags_Block", "Tags_Pause" }, UserFacing = true)]
    [GenericParameter("T", typeof(TextResources), "GPD_DataPropagationDelay_T")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_DataPropagationDelay_In")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_DataPropagationDelay_Out")]
    public class DataPropagationDelay<T> : PropagationDelayBase
    {
        // Not serialized, so after deserialization it is looked up again on first use.
        [NonSerialized]
        private ISocket m_outSocket;

        /// <summary>
        /// Constructs a new instance of the DataPropagationDelay class.
        /// </summary>
        public DataPropagationDelay()
            : base()
        { }

        /// <summary>
        /// Constructs a new instance of the DataPropagationDelay class, using the specified instance name.
        /// </summary>
        public DataPropagationDelay(string name)
            : base(name)
        {
        }

        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            this.AddSocket<T>("Out");
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            this.AddPlug<T>("In", this.In);
        }

        protected ISocket OutSocket
        {
            get
            {
                // The socket is looked up by name once and then cached.
                if (m_outSocket == null)
                    m_outSocket = this.GetSocketByName("Out");

                return m_outSocket;
            }
        }

        // Blocks the calling thread for the whole delay, so each input holds its caller until its
        // own pause ends or is aborted.
        protected virtual void In(T data)
        {
            this.InvokeDelay();

            // Also forwards data after an abort cut the pause short, so an abort hurries values
            // through rather than dropping them.
            this.TriggerSocket(this.OutSocket, data);
        }
    }
}
