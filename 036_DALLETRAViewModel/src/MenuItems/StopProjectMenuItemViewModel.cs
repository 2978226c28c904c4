/*
 * Menu command that stops the running project through the injected runtime manager. Whether it can
 * run is decided by wrapping the base arbiter in a project-running check.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.StopProjectMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class StopProjectMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        private readonly IRuntimeManager m_manager;

        [ImportingConstructor]
        public StopProjectMenuItemViewModel(
            IMediator mediator,
            IMostRecentMessageCache cache,
            IRuntimeManager manager) : base(mediator, cache)
        {
            // Rejecting a null manager here lets ExecuteCommand call Stop without a check.
            ArgumentValidator.CheckForNullReference(manager, "manager");
            m_manager = manager;
            Header = TextResources.MenuItem_StopProject_Name;
            // This line and the next give the item its Shift+F5 gesture.
            InputGestureModifierKeys = ModifierKeys.Shift;
            InputGestureKey = Key.F5;
        }

        // This menu will be displayed but will be disabled while no project is running.
        protected override OperationExecutionArbiter GetArbiter(
            OperationExecutionArbiter baseArbiter)
        {
            return new ProjectIsRunningArbiterDecorator(baseArbiter, Mediator, this.Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // Stop takes no argument, so which project stops is left to the runtime manager.
            m_manager.Stop();
        }
    }
}
