using System.Windows.Input;
using DALLETRA.Configuration;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Wrapper round an <see cref="IConfigurable"/> instance.
    /// </summary>
    /// <remarks>
    /// This class encapsulates a number of functions that are
    /// needed for handling instances of <see cref="IConfigurable"/>
    /// in the user interface.
    /// 
    /// <para>Each view should be bound to an instance of this class if
    /// it wishes to present the associated instance of <see cref="IConfigurable"/>
    /// correctly in data-bound form.</para>
    /// </remarks>
    internal sealed class ConfigurableItemViewModel : ViewModelBase
    {
        /// <summary>
        /// Held for the lifetime of the wrapper; the configure command needs it each time it runs.
        /// </summary>
        private IConfigurableEditor m_editor;
        private IMediator m_mediator;
        private string m_statusImageName;
        private string m_statusToolTipText;

        /// <summary>
        /// Initialises a new instance of the <see cref="ConfigurableItemViewModel"/> class.
        /// </summary>
        /// <param name="configurable">The item to be wrapped.</param>
        /// <param name="editor">Service that allows the configuration dialog to be opened.</param>
        /// <param name="mediator">Implementation of the mediator pattern that is used to announce changes of the configured status.</param>
        public ConfigurableItemViewModel(IConfigurable configurable, IConfigurableEditor editor, IMediator mediator)
        {
            Configurable = configurable;
            m_editor = editor;
            m_mediator = mediator;
            // The first evaluation passes false so that building the wrapper never sends a
            // status-changed message; only a later edit can announce one.
            UpdateStatus(false);
            ConfigureCommand = new RelayCommand(ExecuteConfigureCommand);
        }

        /// <summary>
        /// Gets the <see cref="IConfigurable"/> instance.
        /// </summary>
        internal IConfigurable Configurable { get; private set; }

        /// <summary>
        /// Reads the item's current status and refreshes the image and tooltip every time, even
        /// when the status is unchanged.
        /// </summary>
        private void UpdateStatus(bool announceIsConfiguredChange)
        {
            var oldIsConfigured = IsConfigured;
            IsConfigured = Configurable.IsConfigured();

            // if the configured status has changed then tell any interested parties
            if (IsConfigured != oldIsConfigured)
            {
                // The message goes out only when the status actually flipped and the caller asked
                // for it, so reopening the dialog without changing anything stays silent.
                if (announceIsConfiguredChange)
                {
                    m_mediator.NotifyColleagues("ConfigurableStatusChanged", Configurable);
                }
            }

            // update the status tooltip and image based upon the new status
            StatusImageName = IsConfigured ? "Tick_Small" : "Warning";
            StatusToolTipText = IsConfigured ? TextResources.ToolTip_IsConfigured : TextResources.ToolTip_IsNotConfigured;
        }

        /// <summary>
        /// Gets a value indicating whether the configurable item is configured.
        /// </summary>
        /// <value><see langword="true"/> if the item reported itself as configured when its
        /// status was last evaluated, otherwise <see langword="false"/>.</value>
        public bool IsConfigured { get; private set; }

        /// <summary>
        /// An overridden tool-tip describing the configured status of the <see cref="Configurable"/>.
        /// </summary>
        /// <value>The tool-tip text.</value>
        public string StatusToolTipText
        {
            get { return m_statusToolTipText; }
            private set
            {
                SetProperty(ref m_statusToolTipText, value, () => StatusToolTipText);
            }
        }

        /// <summary>
        /// An overridden status image describing the configured status of the <see cref="Configurable"/>.
        /// </summary>
        /// <value>The name of the status image resource.</value>
        public string StatusImageName
        {
            get { return m_statusImageName; }
            private set
            {
                SetProperty(ref m_statusImageName, value, () => StatusImageName);
            }
        }

        /// <summary>
        /// Gets the description of the current <see cref="Configurable"/>.
        /// </summary>
        /// <value>The description of the current <see cref="Configurable"/>.</value>
        public string Description
        {
            get { return Configurable.Description; }
        }

        /// <summary>
        /// Opens a configuration dialog for this instance.
        /// </summary>
        /// <value>The Configure command bound to the view.</value>
        public ICommand ConfigureCommand { get; private set; }

        /// <summary>
        /// Re-evaluation runs after the editor call returns, so the new status reflects whatever
        /// the dialog changed.
        /// </summary>
        private void ExecuteConfigureCommand(object param)
        {
            // Display a dialog in which the user can configure the item
            m_editor.Open(Configurable);

            // Re-evaluate the status after editing
            UpdateStatus(true);
        }

        private string Key
        {
            get { return Configurable.Key; }
        }
    }
}
