/*
 * Abstract BusyCoordinator feature that gets its T value from a pluggable IResourceProvider<T>.
 * The provider arrives through the "Provider" plug, the Provider property, or the ProviderAndType
 * property. Subclasses call GetResource, which reports a missing provider, a provider exception or
 * a failed result through Throw. Otherwise it returns the fetched resource.
 */
using System;
using System.ComponentModel;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.ResourceProvision;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Privileges;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features
{
    [Serializable]
    [FeatureConnectorDescription("Provider", typeof(TextResources), "FCD_ResourceBase_Provider")]
    [GenericParameter("T", typeof(TextResources), "GPD_ResourceBase_T")]
    public abstract class ResourceBase<T> : BusyCoordinator
    {
        /// <summary>
        /// Unlike cached sockets elsewhere, this field is serialized together with the feature.
        /// </summary>
        private IResourceProvider<T> m_provider;
        
        protected ResourceBase()
            : base()
        {
        }
        
        protected ResourceBase(string name)
            : base(name)
        {
        }

        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            // Provider values received on the plug go through the virtual SetProvider, so
            // subclasses can react when the provider changes.
            AddPlug<IResourceProvider<T>>("Provider", SetProvider);
        }

        /// <summary>
        /// The provider of the object wrapped by this feature.
        /// </summary>
        [Browsable(false)]
        public IResourceProvider<T> Provider
        {
            get { return m_provider; }
            set { m_provider = value; }
        }

        [DisplayName("Provider")]
        [LocalizedDescription(typeof(TextResources), "LD_ResourceBase_ProviderAndType")]
        public ProviderAndType ProviderAndType
        {
            // When no provider is set, the value is built from typeof(T) alone, so the type is
            // still shown.
            get
            {
                var provider = Provider;
                return (provider == null) ?
                    new ProviderAndType(typeof(T)) :
                    new ProviderAndType(provider);
            }
            set
            {
                // The cast yields null for a provider of a different type, which clears the
                // current provider.
                Provider = (value.Provider as IResourceProvider<T>);
            }
        }

        protected virtual void SetProvider(IResourceProvider<T> provider)
        {
            Provider = provider;
        }

        /// <summary>
        /// The result starts as default(T) and is replaced only when the provider reports success.
        /// The provider is read once into a local, so a concurrent change cannot switch providers
        /// mid-call.
        /// </summary>
        protected T GetResource()
        {
            T result = default(T);

            var provider = Provider;

            if (provider == null)
                Throw(TextResources.ErrMsg_NoProvider, true);
            else
            {
                var providerResult = FetchResource(provider);

                if (providerResult.Failed)
                    Throw(String.Format(TextResources.ErrMsg_ProviderFailedToFetchResource,
                        providerResult.FailureReason), true);
                else
                    result = providerResult.Resource;
            }

            return result;
        }

        /// <summary>
        /// Any exception from the provider is passed to Throw along with the exception. The result
        /// then falls back to default(ResourceProviderResult&lt;T&gt;).
        /// </summary>
        private ResourceProviderResult<T> FetchResource(IResourceProvider<T> provider)
        {
            ResourceProviderResult<T> providerResult;

            try
            {
                providerResult = provider.GetResource();
            }
            catch (Exception ex)
            {
                Throw(TextResources.ErrMsg_ProviderThrewError, ex);
                providerResult = default(ResourceProviderResult<T>);
            }

            return providerResult;
        }
    }
}
