using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using DALLETRA.Common.Attributes;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    /// <summary>Outputs a parameter when triggered.</summary>
    /// <typeparam name="T">The type of the parameter.</typeparam>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Gate", DescriptionKey = "Description_Gate")]
    [GenericParameter("T", typeof(TextResources), "GPD_Gate_T")]
    [FeatureCategory(typeof(TextResources), "Category_Synchronisation")]
    [FeatureConnectorDescription("DataOut", typeof(TextResources), "FCD_Gate_DataOut")]
    [FeatureConnectorDescription("DataIn", typeof(TextResources), "FCD_Gate_DataIn")]
    [FeatureConnectorDescription("Trigger", typeof(TextResources), "FCD_Gate_Trigger")]
    public class Gate<T> : ConnectorHost
    {
        // caches
        [NonSerialized]
        private ISocket m_dataOutSocket;
        /// <summary>
        /// The cached value is not serialised, so a deserialised gate starts out holding default(T)
        /// until data arrives.
        /// </summary>
        [NonSerialized]
        private T m_cachedData;

        // serialised state
        [OptionalField]
        private bool m_retainData = true;

        /// <summary>Initializes a new instance of the <see cref="Gate&lt;T&gt;"/> class.</summary>
        public Gate()
        {
        }

        /// <summary>Initializes a new instance of the <see cref="Gate&lt;T&gt;" /> class.</summary>
        /// <param name="name">The least qualified name of the object.</param>
        public Gate(string name)
            : base(name)
        {
        }

        /// <summary>Performs additional feature initialization prior to construction completing.</summary>
        protected override void Instantiate()
        {
            base.Instantiate();
            // Starts every instance with default(T) so that a trigger before any input outputs a
            // defined value.
            SetData(default(T));
        }

        /// <summary>Adds the default sockets.</summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();
            AddSocket<T>("DataOut");
        }

        /// <summary>Adds the default plugs.</summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            // Input only stores the value; nothing is output until Trigger fires.
            AddPlug<T>("DataIn", SetData);
            AddPlug("Trigger", Trigger);
        }

        /// <summary>Performs additional custom processes when deserializing this instance.</summary>
        /// <param name="context">The streaming context.</param>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            // Runs before field values are restored, so streams written before this field existed
            // get true instead of the CLR default of false.
            m_retainData = true;
        }

        /// <summary>Gets the data output socket.</summary>
        protected ISocket DataOutSocket
        {
            get { return m_dataOutSocket ?? (m_dataOutSocket = GetSocketByName("DataOut")); }
        }

        /// <summary>Gets or sets the data currently cached.</summary>
        protected virtual T CachedData
        {
            get { return m_cachedData; }
            set { m_cachedData = value; }
        }

        /// <summary>Sets the data that should be outputted when triggered.</summary>
        /// <param name="data">The data to be outputted.</param>
        public virtual void SetData(T data)
        {
            CachedData = data;
        }

        /// <summary>Triggers output of the gate's data through the <see cref="DataOutSocket"/>.</summary>
        protected virtual void Trigger()
        {
            TriggerSocket(DataOutSocket, CachedData);
            // With RetainData off, the value is output only once, and later triggers output
            // default(T) until new data arrives.
            if (!m_retainData)
                CachedData = default(T);
        }


        /// <summary>
        ///     Gets or sets whether or not to retain the last data input after the gate is triggered.
        /// </summary>
        /// <returns>
        ///     <c>true</c> if the data input is retained; otherwise, <c>false</c>.
        /// </returns>
        [DefaultValue(true)]
        [LocalizedDescription(typeof(TextResources), "LD_Gate_RetainData")]
        [LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
        public bool RetainData
        {
            get { return m_retainData; }
            set { m_retainData = value; }
        }
    }

}
