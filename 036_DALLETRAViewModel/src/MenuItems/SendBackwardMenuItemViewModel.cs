/*
 * Menu item that asks the visual order service to move the selected items backward. The base
 * VisualOrderServiceMenuItemViewModel supplies the service and is built with the recent-message
 * cache, and the header comes from the text resources.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.SendBackwardMenuItemViewModel")]
    internal sealed class SendBackwardMenuItemViewModel : VisualOrderServiceMenuItemViewModel
    {
        [ImportingConstructor]
        public SendBackwardMenuItemViewModel(
            IMediator mediator,
            IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = DALLETRA.Resources.TextResources.MenuItem_SendBackward_Name;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The service is read once into a local so the null check and the call use the same
            // instance; when it is null, executing does nothing.
            IVisualOrderService service = this.Service;
            if (service != null)
                service.SendSelectedItemsBackward();
        }
    }
}
