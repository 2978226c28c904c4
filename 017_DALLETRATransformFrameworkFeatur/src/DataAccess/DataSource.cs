/*
 * Exposes a data source as a feature: a request arriving on the Request plug is run through a
 * mediator built around the configured provider, and the mediator's result is sent on the Result
 * socket. The mediator is created lazily under SyncLock and discarded whenever a different
 * provider is assigned, so the next request rebuilds it around the new one. While no provider is
 * set, a request reports the no-provider error instead of producing a result.
 */
using System;
using System.ComponentModel;

using DALLETRA.Common.Attributes;
using DALLETRA.DataAccess;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.DataAccess {
    /// <summary>
    /// Provides a façade to a data source via an <see cref="IConfigurationProvider"/> object.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("Result", typeof(TextResources), "FCD_DataSource_Result")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_DataSource", DescriptionKey = "Description_DataSource")]
    [FeatureCategory(typeof(TextResources), "Category_DataAccess")]
    [FeatureConnectorDescription("Request", typeof(TextResources), "FCD_DataSource_Request")]
    public class DataSource : BusyCoordinator {
        [NonSerialized]
        private ISocket m_resultSocket;
        /// <summary>
        /// Cache derived from m_provider; it is not serialised, so after deserialisation the first
        /// request builds it again.
        /// </summary>
        [NonSerialized]
        private DataSourceMediator m_dataSourceMediator;

        /// <summary>
        /// Serialised with the feature, unlike the mediator built from it.
        /// </summary>
        private IConfigurationProvider m_provider;

        /// <summary>
        /// Initialises new instance.
        /// </summary>
        public DataSource() {
        }

        /// <summary>
        /// Initialises new instance with given name.
        /// </summary>
        /// <param name="name">the name for the new instance, or <c>null</c> to assign the default name</param>
        public DataSource(String name)
            : base(name) {
        }

        protected override void AddDefaultPlugs() {
            base.AddDefaultPlugs();
            // Each value received on Request is executed straight away through ProcessRequest.
            AddPlug<IDataRequest>("Request", ProcessRequest);
        }

        protected override void AddDefaultSockets() {
            base.AddDefaultSockets();
            AddSocket<IDataRequestResult>("Result");
        }

        /// <summary>
        /// The socket is looked up by name once and cached; the field is NonSerialized, so the
        /// lookup repeats after deserialisation.
        /// </summary>
        protected ISocket ResultSocket {
            get {
                if (m_resultSocket == null) {
                    m_resultSocket = GetSocketByName("Result");
                }

                return m_resultSocket;
            }
        }

        [LocalizedDescription(typeof(TextResources), "LD_DataSource_ConfigurationProvider")]
        [DefaultValue(null)]
        public IConfigurationProvider ConfigurationProvider {
            get {
                return m_provider;
            }
            set {
                lock (SyncLock) {
                    if (m_provider != value) {
                        m_provider = value;
                        // Dropping the cached mediator makes GetMediator wrap the new provider on
                        // the next request; assigning the same provider again keeps the existing
                        // mediator.
                        m_dataSourceMediator = null;
                    }
                }
            }
        }

        protected virtual void ProcessRequest(IDataRequest request) {
            DataSourceMediator mediator = GetMediator();
            // A null mediator means no provider is set; the error is raised and Result is not
            // triggered for this request.
            if (mediator == null) {
                Throw(TextResources.ErrMsg_NoConfigProvider, true);
                return;
            }

            // Whatever the mediator returns is passed unchanged to the Result socket.
            IDataRequestResult result = mediator.Execute(request);
            TriggerSocket(ResultSocket, result);
        }

        private DataSourceMediator GetMediator() {
            // Creation happens under the same lock as the provider setter, so two requests cannot
            // each build a mediator, and a mediator is not built from a provider that is being
            // replaced.
            lock (SyncLock) {
                if (m_dataSourceMediator == null) {
                    IConfigurationProvider provider = ConfigurationProvider;
                    if (provider != null) {
                        m_dataSourceMediator = new DataSourceMediator(provider);
                    }
                }
            }

            return m_dataSourceMediator;
        }
    }
}
