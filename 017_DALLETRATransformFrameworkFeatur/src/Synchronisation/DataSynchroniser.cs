/*
 * Keeps the latest value from the DataIn plug and sends it through the DataOut socket when the
 * base transform calls Proceed. SetData only stores the value and Proceed only sends it, so
 * incoming data and output timing stay independent.
 */
using System;
using DALLETRA.TransformFramework.Server;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    [Serializable]
    [FeatureAttribute(
        TemplateNameKey = "Template_DataSynchroniser",
        DescriptionKey = "Description_DataSynchroniser",
        ResourceType = typeof(TextResources),
        UserFacing = true)]
    [GenericParameter("T", typeof(TextResources), "GPD_DataSynchroniser_T")]
    [FeatureConnectorDescription("DataOut", typeof(TextResources), "FCD_DataSynchroniser_DataOut")]
    [FeatureConnectorDescription("DataIn", typeof(TextResources), "FCD_DataSynchroniser_DataIn")]
    [FeatureCategoryAttribute(
        typeof(TextResources),
        "Category_Synchronisation")]
    public class DataSynchroniser<T> : VariableSignalInputTransform
    {
        /// <summary>
        /// Neither field is serialized, so after deserialization the socket is looked up again on
        /// first use and the stored value is default(T).
        /// </summary>
        [NonSerialized]
        private ISocket m_dataOutSocket;
        [NonSerialized]
        private T m_data;

        public DataSynchroniser() : base() { }
        public DataSynchroniser(string name, int numOfInputs) : base(name, numOfInputs) { }
        public DataSynchroniser(string name, int numOfInputs, string inputPrefix) : base(name, numOfInputs, inputPrefix) { }

        protected override void AddDefaultSockets()
        {
 	        base.AddDefaultSockets();
            AddSocket<T>("DataOut");
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            // Each call overwrites the stored value, so only the last value received before
            // Proceed is sent.
            AddPlug<T>("DataIn", new GenericEventHandler<T>(SetData));
        }

        protected ISocket DataOutSocket
        {
            get
            {
                // The lookup result is cached; a null result is retried on the next access.
                if (m_dataOutSocket == null)
                {
                    m_dataOutSocket = GetSocketByName("DataOut");
                }

                return m_dataOutSocket;
            }
        }

        public virtual void SetData(T data)
        {
            m_data = data;
        }

        protected override void Proceed()
        {
            // Sends default(T) if no data has arrived yet.
            TriggerSocket<T>(DataOutSocket, m_data);
        }
    }
}
