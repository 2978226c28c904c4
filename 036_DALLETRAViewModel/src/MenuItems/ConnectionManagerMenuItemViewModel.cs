/*
 * Menu command that asks for the connection manager by broadcasting "ShowConnectionManager"
 * through the mediator; it opens nothing itself.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.ConnectionManagerMenuItemViewModel")]
    internal sealed class ConnectionManagerMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public ConnectionManagerMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            Header = TextResources.MenuItem_ConnectionManager_Name;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The payload is null, so listeners act on the message name alone.
            base.Mediator.NotifyColleagues<object>("ShowConnectionManager", null);
        }
    }
}
