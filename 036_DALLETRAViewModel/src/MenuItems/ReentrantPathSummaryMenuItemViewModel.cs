/*
 * Menu item whose command sends "ShowReentrantPathSummary" with a null payload through the
 * mediator. The subscriber to that message is responsible for showing the summary.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using res = DALLETRA.Resources;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.ReentrantPathSummaryMenuItemViewModel")]
    internal sealed class ReentrantPathSummaryMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        public ReentrantPathSummaryMenuItemViewModel(IMediator mediator)
            : base(mediator)
        {
            this.Header = res.TextResources.MenuItem_ReentrantPathSummary_Name;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // A null payload is sent; subscribers react only to the message name.
            Mediator.NotifyColleagues<object>("ShowReentrantPathSummary", null);
        }
    }
}
