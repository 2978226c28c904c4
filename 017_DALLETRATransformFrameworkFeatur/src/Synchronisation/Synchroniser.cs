/*
 * Adds a "Signalled" output socket to a variable-input signal transform and triggers it whenever
 * the base class calls Proceed, finding the socket by name once and caching it.
 */
using System;

using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Synchronisation
{
    /// <summary>
    /// Transform that synchronises a number of
    /// results from other features. Outputs
    /// Signalled access point once the
    /// synchronsisation had been completeted.
    /// </summary>
    [Serializable]
    [FeatureAttribute(
            ResourceType = typeof(TextResources),
            UserFacing = true,
            TemplateNameKey = "Template_Synchroniser",
            DescriptionKey = "Description_Synchroniser"
         )]
    [FeatureConnectorDescriptionAttribute("Signalled", typeof(TextResources), "FCD_Synchroniser_Signalled")]
    [FeatureCategoryAttribute(typeof(TextResources), "Category_Synchronisation")]
    public class Synchroniser : VariableSignalInputTransform
	{
        #region Constructors
        /// <summary>
        /// Constructor for instantiating a synchronise transform
        /// </summary>
        public Synchroniser() : base()
        {
        }

        /// <summary>
        /// Passes the name and input count unchanged to the base constructor.
        /// </summary>
        public Synchroniser(string name, int numOfInputs) : base(name, numOfInputs)
        {
        }

        public Synchroniser(string name, int numOfInputs, string inputPrefix)
            : base(name, numOfInputs, inputPrefix)
        {
        }
        #endregion

        protected override void AddDefaultSockets()
        {
            // Keeps the base class's default sockets before adding the output, and the "Signalled"
            // name here must match the lookup in SignalledSocket.
            base.AddDefaultSockets();

            AddSocket("Signalled");
        }

        #region Socket accessor
        /// <summary>
        /// NonSerialized, so a deserialised instance starts with null and repeats the lookup by
        /// name on first use.
        /// </summary>
        [NonSerialized]
        private ISocket m_signalledSocket;

        protected ISocket SignalledSocket
        {
            get
            {
                if (m_signalledSocket == null)
                    m_signalledSocket = GetSocketByName("Signalled");
                return m_signalledSocket;
            }
        }
        #endregion

        /// <summary>
        /// Triggers the output through the cached accessor; the base class decides when this runs.
        /// </summary>
        protected override void Proceed()
        {
            TriggerSocket(SignalledSocket);
        }
	}
}
