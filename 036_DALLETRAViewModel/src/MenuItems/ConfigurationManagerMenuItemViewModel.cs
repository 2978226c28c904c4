/*
 * Menu item whose command broadcasts "ShowConfigurationManager" with a null payload through the
 * mediator. Whichever colleague subscribes to that message opens the configuration manager.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.ConfigurationManagerMenuItemViewModel")]
    internal sealed class ConfigurationManagerMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public ConfigurationManagerMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            this.Header = TextResources.MenuItem_ConfigurationManager_Name;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // Carries no data; subscribers react to the message name only.
            this.Mediator.NotifyColleagues<object>("ShowConfigurationManager", null);
        }
    }
}
