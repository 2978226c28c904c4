namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>Represents a <see cref="MenuItemViewModelBase"/> to zoom to fit.</summary>
    [ExportViewModel("DALLETRA.ViewModel.FitOnScreenMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class FitOnScreenMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        /// <summary>Initialises a new instance of the <see cref="FitOnScreenMenuItemViewModel"/> class.</summary>
        /// <param name="mediator">The <see cref="IMediator"/> implementation to use.</param>
        /// <param name="cache">The <see cref="IMostRecentMessageCache"/> implementation to use.</param>
        /// <exception cref="System.ArgumentNullException">Either argument is null.</exception>
        [ImportingConstructor]
        public FitOnScreenMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_FitOnScreen_Name;
        }

        /// <summary>Returns an <see cref="OperationExecutionArbiter"/> by decorating the base arbiter.</summary>
        /// <param name="baseArbiter">The <see cref="OperationExecutionArbiter"/> to decorate.</param>
        /// <returns>An <see cref="OperationExecutionArbiter"/> by decorating the base arbiter.</returns>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // ExecuteCommand casts CanExecuteCommandArbiter back to ZoomOperationArbiterDecorator.
            // Returning any other type makes that cast null, and Execute then throws.
            return new ZoomOperationArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        /// <summary>Executes the command.</summary>
        /// <param name="parameter">The parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            var arbiter = CanExecuteCommandArbiter as ZoomOperationArbiterDecorator;
            // A null message means there is nothing to zoom, so the command does nothing.
            var zoomable = arbiter.Message;
            if (zoomable != null)
            {
                zoomable.ZoomToFit();
            }
        }
    }
}
