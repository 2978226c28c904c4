/*
 * Menu item whose command sends a "ShowBirdsEyeView" message with a null payload through the
 * mediator. Some other colleague listening for that message does the actual showing.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using res = DALLETRA.Resources;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.BirdsEyeViewMenuItemViewModel")]
    internal sealed class BirdsEyeViewMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public BirdsEyeViewMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            this.Header = res.TextResources.MenuItem_BirdsEyeView_Name;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The payload is null because the message name alone carries the request.
            Mediator.NotifyColleagues<object>("ShowBirdsEyeView", null);
        }
    }
}
