/*
 * Menu item that renames whatever is passed as the command parameter, provided it implements
 * IRenamable. GetArbiter wraps the base arbiter so the command is only enabled for IRenamable
 * parameters. ExecuteCommand then casts the same parameter again and calls Rename on it.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.Resources;

    [ExportViewModel("DALLETRA.ViewModel.RenameMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class RenameMenuItemViewModel : MenuItemViewModelBase
    {
        [ImportingConstructor]
        protected RenameMenuItemViewModel(IMediator mediator) : base(mediator)
        {
            Header = TextResources.MenuItem_Rename_Name;
        }

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new IsCommandParameterOfTypeArbiterDecorator<IRenamable>(baseArbiter);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The as-cast plus null check turns null, or a parameter of another type, into a
            // silent no-op even when the arbiter check was skipped.
            IRenamable message = parameter as IRenamable;

            if (message != null)
            {
                message.Rename();
            }
        }
    }
}
