using System;

using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Routing {
    /// <summary>
    /// Passes the received data on to the Out socket.
    /// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_Routing")]
    [GenericParameter("T", typeof(TextResources), "GPD_DataRepeater_T")]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_DataRepeater_In")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_DataRepeater", DescriptionKey = "Description_DataRepeater")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_DataRepeater_Out")]
    public sealed class DataRepeater<T> : ConnectorHost {
        /// <summary>
        /// Socket lookups are cached per instance and not serialised, so after deserialisation the
        /// field starts null and is looked up again.
        /// </summary>
        [NonSerialized]
        private ISocket m_outSocket;

        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public DataRepeater() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public DataRepeater(string name)
            : base(name) {
        }

        /// <summary>
        /// The base plugs are added first so the In plug sits alongside them; the plug is typed
        /// with T, so it accepts only data of the generic type.
        /// </summary>
        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            AddPlug<T>("In", In);
        }

        /// <summary>
        /// Out carries the same type T as In, so the data is forwarded unchanged.
        /// </summary>
        protected override void AddDefaultSockets() {
            base.AddDefaultSockets();
            AddSocket<T>("Out");
        }

        /// <summary>
        /// Lazy lookup by name; this assumes AddDefaultSockets has already registered "Out".
        /// </summary>
        private ISocket OutSocket {
            get {
                if (m_outSocket == null) {
                    m_outSocket = GetSocketByName("Out");
                }

                return m_outSocket;
            }
        }

        private void In(T data) {
            TriggerSocket(OutSocket, data);
        }
    }
}
