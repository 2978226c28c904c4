/*
 * Wraps an ISettingsStore and supplies default values for a fixed set of known setting keys, which
 * are read from application settings once at construction. Reads pass these defaults to the
 * wrapped store, while writes and change notifications go straight to it. MEF exports it as a
 * shared IBaseSettingsStore.
 */
namespace DALLETRA.ViewModel.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using DALLETRA.Common;
    using DALLETRA.Events;
    using DALLETRA.TypeConversion;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;
    using MEFedMVVM.ViewModelLocator;

    [ExportService(ServiceType.Both, typeof(IBaseSettingsStore))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class BaseSettingsStore : IBaseSettingsStore
    {
        /// <summary>
        /// Default for each known key, stored in the type it was read as and converted to the
        /// requested type on every read.
        /// </summary>
        private Dictionary<string, object> m_defaultPropertyValues;
        private ISettingsStore m_store;

        [ImportingConstructor]
        public BaseSettingsStore(ISettingsStore store)
        {
            ArgumentValidator.CheckForNullReference(store, "store");
            this.m_store = store;
            this.CreateKnownSettingDefaults();
        }

        private void CreateKnownSettingDefaults()
        {
            this.m_defaultPropertyValues = new Dictionary<string, object>();
            // Each default comes from an app setting with a literal fallback. For example,
            // NumberOfUndoableActions is 30 unless "DefaultNumberOfUndoableActions" is configured.
            this.m_defaultPropertyValues["NumberOfUndoableActions"] = ConfigurationManagerHelper.GetAppSetting<int>("DefaultNumberOfUndoableActions", 30);
            this.m_defaultPropertyValues["NumberOfRecentlyAccessedProjects"] = ConfigurationManagerHelper.GetAppSetting<int>("DefaultNumberOfRecentlyAccessedProjects", 6);
            this.m_defaultPropertyValues["AutomaticallyRerouteOccludedConnections"] = ConfigurationManagerHelper.GetAppSetting<bool>("DefaultAutomaticallyRerouteOccludedConnections", true);
            this.m_defaultPropertyValues["MaximumGridCellSize"] = ConfigurationManagerHelper.GetAppSetting<double>("DefaultMaximumGridCellSize", 20.0);
            this.m_defaultPropertyValues["GridLineWeight"] = ConfigurationManagerHelper.GetAppSetting<double>("DefaultGridLineWeight", 0.5);
            // Not configurable; always the int 2.
            this.m_defaultPropertyValues["CellSubdivisionCount"] = 2;
            this.m_defaultPropertyValues["GridLineColour"] = this.GetDefaultGridLineColour();
            this.m_defaultPropertyValues["ShowScrollBars"] = ConfigurationManagerHelper.GetAppSetting<bool>("DefaultShowScrollBars", false);
            this.m_defaultPropertyValues["CreateMultithreadedSocketsByDefault"] = ConfigurationManagerHelper.GetAppSetting<bool>("DefaultCreateMultithreadedSocketsByDefault", false);
            this.m_defaultPropertyValues["GlidePanAndZoomOperations"] = ConfigurationManagerHelper.GetAppSetting<bool>("GlidePanAndZoomOperationsDefault", true);
        }

        /// <summary>
        /// Parses the configured string with the WPF Color type converter only to validate it; the
        /// parsed value is discarded and the string is kept. Any parse failure falls back to
        /// "#CCCCFF".
        /// </summary>
        private string GetDefaultGridLineColour()
        {
            string theDefault = "#CCCCFF";
            string colour = ConfigurationManagerHelper.GetAppSetting<string>("DefaultGridLineColour", theDefault);
            try
            {
                TypeDescriptor.GetConverter(typeof(System.Windows.Media.Color)).ConvertFromString(colour);
            }
            catch
            {
                colour = theDefault;
            }
            return colour;
        }

        public T GetValue<T>(string key)
        {
            object localDefault;
            bool conversionFailed;
            // When the key has a local default convertible to T, that default is passed to the
            // store as its fallback. Otherwise, including for unknown keys and failed conversions,
            // the store picks the default itself. Example:
            // GetValue<int>("NumberOfUndoableActions") with nothing configured calls the store
            // with 30.
            if (this.m_defaultPropertyValues.TryGetValue(key, out localDefault))
            {   
                Type toType = typeof(T);
                T theDefault = (T)(ConverterFactory.Convert(localDefault, toType, out conversionFailed));
                if (!conversionFailed)
                {
                    return this.m_store.GetValue<T>(key, theDefault);
                }
            }
            return this.m_store.GetValue<T>(key);
        }
        public T GetDefaultValue<T>(string key)
        {
            object localDefault;
            bool conversionFailed;
            // Same lookup as GetValue, but returns the local default itself without consulting
            // stored values.
            if (this.m_defaultPropertyValues.TryGetValue(key, out localDefault))
            {                          
                T theDefault = (T)(ConverterFactory.Convert(localDefault, typeof(T), out conversionFailed));
                if (!conversionFailed)
                {
                    return theDefault;
                }
            }
            return this.m_store.GetDefaultValue<T>(key);
        }
        public void SetValue<T>(string key, T value)
        {
            this.m_store.SetValue<T>(key, value);
        }

        /// <summary>
        /// Handlers are attached directly to the wrapped store's event, so they receive whatever
        /// that store raises.
        /// </summary>
        public event EventHandler<EventArgs<string>> ValueChanged
        {
            add { this.m_store.ValueChanged += value; }
            remove { this.m_store.ValueChanged -= value; }
        }
    }
}
