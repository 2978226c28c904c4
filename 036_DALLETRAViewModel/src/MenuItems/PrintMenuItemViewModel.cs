namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>Represents a <see cref="MenuItemViewModelBase"/> to print a report.</summary>
    [ExportViewModel("DALLETRA.ViewModel.PrintMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class PrintMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        /// <summary>Initialises a new instance of the <see cref="PrintMenuItemViewModel"/> class.</summary>
        /// <param name="mediator">The <see cref="IMediator"/> implementation to use.</param>
        /// <param name="cache">The <see cref="IMostRecentMessageCache"/> implementation to use.</param>
        /// <exception cref="System.ArgumentNullException">Either argument is null.</exception>
        [ImportingConstructor]
        public PrintMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_Print_Name;
            // Ctrl+P is the input gesture for this item.
            InputGestureModifierKeys = ModifierKeys.Control;
            InputGestureKey = Key.P;
        }

        /// <summary>Returns an <see cref="OperationExecutionArbiter"/> by decorating the base arbiter.</summary>
        /// <param name="baseArbiter">The <see cref="OperationExecutionArbiter"/> to decorate.</param>
        /// <returns>A <see cref="OperationExecutionArbiter"/> by decorating the base arbiter.</returns>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // ExecuteCommand casts CanExecuteCommandArbiter back to
            // ActivePrintableArbiterDecorator. Returning any other type makes that cast null, and
            // Execute then throws.
            return new ActivePrintableArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        /// <summary>Executes the command.</summary>
        /// <param name="parameter">The parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            var arbiter = CanExecuteCommandArbiter as ActivePrintableArbiterDecorator;
            // A null message means there is nothing to print, so the command does nothing.
            var printable = arbiter.Message;
            if (printable != null)
            {
                printable.Print();
            }
        }
    }
}
