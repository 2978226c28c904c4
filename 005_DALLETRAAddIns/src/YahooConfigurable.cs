/*
 * Holds the single Yahoo application id setting for the add-ins. It publishes metadata describing
 * a non-empty string value with an optional help link, and exposes that value through
 * ApplicationId. Before remoting, the value is copied into a field, which ApplicationId prefers
 * until the copy is cleared.
 */
using System;
using DALLETRA.Configuration;
using System.ComponentModel;
using DALLETRA.Common;
using System.Reflection;

namespace DALLETRA.AddIns {
    [Serializable]
    sealed class YahooConfigurable : ConfigurableBase {
        #region Declarations
        static readonly Uri s_helpUri;
        static readonly String s_applicationIdName;
        #endregion
        
        #region Constructors
        /// <summary>
        /// The setting name is assigned before the help link is resolved, and both are shared by
        /// every instance.
        /// </summary>
        static YahooConfigurable() {
            s_applicationIdName = "ApplicationId";
            s_helpUri = GetHelpUri();
        }

        /// <summary>
        /// Reads YahooApiHelp from the assembly's settings; a failed load, or a missing or
        /// malformed value, yields null instead of an exception, so the metadata simply has no help
        /// link.
        /// </summary>
        private static Uri GetHelpUri() {
            Uri helpUri;
            
            AssemblyAppSettings config = new AssemblyAppSettings(Assembly.GetAssembly(typeof(YahooConfigurable)));
            
            if (config.Failed) {
                helpUri = null;
            } else {
                string helpUriString = config["YahooApiHelp"];

                try {
                    helpUri = new Uri(helpUriString);
                } catch {
                    helpUri = null;
                }
            }
            return helpUri;            
        }

        public YahooConfigurable() { }
        #endregion

        #region Properties
        public override String Description {
            get { return AddIns.Properties.Resources.ConfigurableDescription_YahooConfigurable; }
        }
        #endregion

        #region Methods
        protected override DALLETRA.Configuration.IConfigurableMetadata[] GetMetadataInternal() {
            NonEmptyStringValidator notEmpty = new NonEmptyStringValidator();
            return new IConfigurableMetadata[] {
                    CreateMetadata<String>(s_applicationIdName, notEmpty,
                                                AddIns.Properties.Resources.MetadataDescription_YahooApplicationId,
                                                s_helpUri),
            };
        }

        protected override void PersistValuesForRemoting() {
            // Copies the current value into the field so it can be used without reading the
            // configuration again.
            m_applicationId = GetValue<String>(s_applicationIdName);
        }

        protected override void ClearPersistedRemotingValues() {
            m_applicationId = null;
        }
        #endregion

        #region Public Properties
        String m_applicationId;
        /// <summary>
        /// Uses the persisted copy when it is set, otherwise reads the live configured value.
        /// </summary>
        public String ApplicationId { get { return m_applicationId ?? GetValue<String>(s_applicationIdName); } }
        #endregion
    }
}
