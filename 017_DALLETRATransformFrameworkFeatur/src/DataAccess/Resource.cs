/*
 * Sends the value obtained from GetResource, which comes from the base feature, on the Out socket
 * each time the Fetch plug is triggered. The Out socket is typed as T and is looked up once, then
 * cached.
 */
using System;

using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.DataAccess {
    /// <summary>
    /// Gets the resource.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("Fetch", typeof(TextResources), "FCD_Resource_Fetch")]
    [FeatureConnectorDescription("Out", typeof(TextResources), "FCD_Resource_Out")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Resource", DescriptionKey = "Description_Resource")]
    [FeatureCategory(typeof(TextResources), "Category_DataAccess")]
    public class Resource<T> : ResourceBase<T> {
        /// <summary>
        /// Not serialised; OutSocket fills it again by name when it is needed.
        /// </summary>
        [NonSerialized]
        private ISocket m_outSocket;

        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public Resource() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public Resource(string name)
            : base(name) {
        }

        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            AddPlug("Fetch", FetchResource);
        }

        protected override void AddDefaultSockets() {
            base.AddDefaultSockets();
            // Typed as T, so only plugs accepting the resource type can be connected.
            AddSocket<T>("Out");
        }

        /// <summary>
        /// The fetch takes no input: each trigger of Fetch calls GetResource again and sends its
        /// current value.
        /// </summary>
        protected virtual void FetchResource() {
            T resource = GetResource();
            ISocket out_ = OutSocket;
            TriggerSocket(out_, resource);
        }

        protected ISocket OutSocket {
            get {
                if (m_outSocket == null) {
                    m_outSocket = GetSocketByName("Out");
                }

                return m_outSocket;
            }
        }
    }
}
