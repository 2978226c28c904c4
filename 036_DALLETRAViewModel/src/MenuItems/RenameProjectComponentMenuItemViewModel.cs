/*
 * Menu item that renames the command parameter. GetArbiter wraps the base arbiter so that the
 * command is enabled only while a current project exists and is not running. That state is first
 * read from the cache and then updated by "SetCurrentProject" and "ProjectRunning" messages. MEF
 * creates a new, unshared instance for each import.
 */
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// A IMenuItemViewModel implementation that renames the current project component.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.RenameProjectComponentMenuItemViewModel")]
    internal sealed class RenameProjectComponentMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        [ImportingConstructor]
        public RenameProjectComponentMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) : base(mediator, cache)
        {
            Header = TextResources.MenuItem_Rename_Name;
        }

        /// <summary>
        /// Execution requires a non-null project, since CanExecuteWhenNull is never set and so
        /// stays false, and IsRunning false.
        /// </summary>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ProjectIsNotRunningArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // A parameter that is not an IRenamable, null included, is ignored without error.
            Reference.IRenamable renamable = parameter as Reference.IRenamable;

            if (renamable != null)
            {
                renamable.Rename();
            }
        }
    }
}
