/*
 * Menu item that asks the currently active item selector to select all of its features. GetArbiter
 * installs an ActiveItemSelectorArbiterDecorator built from the mediator and the message cache.
 * ExecuteCommand ignores its parameter and reads the selector from CanExecuteCommandArbiter, cast
 * to that decorator type, so the two methods depend on each other.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using global::MEFedMVVM.ViewModelLocator;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using System.ComponentModel.Composition;
    using DALLETRA.Resources;

    [ExportViewModel("DALLETRA.ViewModel.SelectAllFeaturesMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class SelectAllFeaturesMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        [ImportingConstructor]
        public SelectAllFeaturesMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) : base(mediator, cache)
        {
            Header = TextResources.MenuItem_SelectAllFeatures_Name;
        }

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ActiveItemSelectorArbiterDecorator(baseArbiter, Mediator, Cache);           
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The cast requires CanExecuteCommandArbiter to be an
            // ActiveItemSelectorArbiterDecorator, the type GetArbiter returns; any other arbiter
            // type throws InvalidCastException here.
            IItemSelector selector = ((ActiveItemSelectorArbiterDecorator)CanExecuteCommandArbiter).Message;

            if (selector != null)
            {
                selector.SelectAllFeatures();
            }
        }
    }
}
