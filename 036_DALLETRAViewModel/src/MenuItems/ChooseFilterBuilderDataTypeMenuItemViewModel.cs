/*
 * Menu item that asks the active filter builder to select a filter type. GetArbiter wraps the base
 * arbiter in an ActiveFilterBuilderArbiterDecorator, and ExecuteCommand later reads the builder
 * back from that same decorator through CanExecuteCommandArbiter. The two overrides must therefore
 * stay paired.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;


    [ExportViewModel("DALLETRA.ViewModel.ChooseFilterBuilderDataTypeMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ChooseFilterBuilderDataTypeMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region Constructors
        [ImportingConstructor]
        public ChooseFilterBuilderDataTypeMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_ChooseFilterBuilderDataType_Name;
        }
        #endregion

        #region Base class overrides
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ActiveFilterBuilderArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The as-cast depends on CanExecuteCommandArbiter being the decorator built in
            // GetArbiter. If its Message is null, the command does nothing.
            var filterBuilder = (CanExecuteCommandArbiter as ActiveFilterBuilderArbiterDecorator).Message;
            if(filterBuilder != null) {
                filterBuilder.SelectFilterType();
            }
        }
        #endregion
    }
}
