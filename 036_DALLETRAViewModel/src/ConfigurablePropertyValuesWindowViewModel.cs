/*
 * Edits the values of an IConfigurable in a dialog. Assigning Configurable builds one
 * ConfigurableMetadataViewModel per metadata entry, each backed by the injected type editor
 * source, and publishes them through the change-notifying Metadata property for binding. When the
 * dialog proceeds, each entry's name and value is written back to the configurable, which is then
 * saved. Configurable must therefore be set before Proceed runs.
 */
using System.ComponentModel.Composition;
using System.Linq.Expressions;
using System.Windows;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Configuration;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TypeConversion;
using DALLETRA.TypeEditor.Wpf;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
	/// <summary>
	/// Exported under this contract name with NonShared creation, so each resolution gets its own
	/// instance and its own metadata list.
	/// </summary>
	[ExportViewModel("DALLETRA.ViewModel.ConfigurablePropertyValuesWindowViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class ConfigurablePropertyValuesWindowViewModel : DialogViewModelBase, IConfigurableContainer 
	{
        private ITypeEditorSource m_source;
        private IConfigurable m_configurable;
        private ConfigurableMetadataViewModel[] m_metadata;

        #region Port From Old 'ConfigurablePropertiesValueEditor'

        [ImportingConstructor]
        public ConfigurablePropertyValuesWindowViewModel(IViewAwareStatus status, IMediator mediator, ITypeEditorSource source)
            : base(status, mediator)
        {
            #region Assuming

            // Fails early on a null editor source, because every metadata view model created later
            // receives it.
            ArgumentValidator.CheckForNullReference(source, "source");

            #endregion

            m_source = source;
		}
		
		public IConfigurable Configurable
		{
			get
			{
				return m_configurable;
			}
			set
			{
				m_configurable = value;
				// A null configurable gives an empty array rather than null, so bindings and the
				// Proceed loop see an empty list instead of a null reference.
				Metadata = (value == null) ? new ConfigurableMetadataViewModel[0] : CreateMetadataViewModels(value);
			}
		}

		/// <summary>
		/// Keeps the configurable's metadata order: three entries from GetMetadata give a
		/// three-element array whose index i wraps srcMetadata[i].
		/// </summary>
		private ConfigurableMetadataViewModel[] CreateMetadataViewModels(IConfigurable configurable)
		{
			IConfigurableMetadata[] srcMetadata = configurable.GetMetadata();
			ConfigurableMetadataViewModel[] metadata = new ConfigurableMetadataViewModel[srcMetadata.Length];

			for (int i = 0; i < srcMetadata.Length; i++)
			{
				metadata[i] = new ConfigurableMetadataViewModel(srcMetadata[i], m_source);
			}

			return metadata;
		}

        public ConfigurableMetadataViewModel[] Metadata
        {
            get
            {
                return m_metadata;
            }
            private set
            {
                SetProperty(ref m_metadata, value, () => Metadata);
            }
        }

        #endregion

        #region Inheriteds

        /// <summary>
        /// The base dialog handling runs first. Values are then copied back one entry at a time,
        /// and Save is called once after all of them are set.
        /// </summary>
        protected override void Proceed(object param = null)
        {
            base.Proceed(param);

            foreach (ConfigurableMetadataViewModel vm in Metadata)
            {
                IConfigurableMetadata metadata = vm.Metadata;
                m_configurable.SetValue(metadata.Name, metadata.Value);
            }

            m_configurable.Save();
        }

        #endregion

    } // class ConfigurablePropertyValuesWindowViewModel
}
