/*
 * Menu item that pauses the project through the runtime manager. Whether the command may run is
 * decided by an arbiter chain: the base arbiter is wrapped in a CanPauseProjectArbiterDecorator
 * that also gets the mediator and the most-recent message cache. The manager is checked for null
 * at construction, so ExecuteCommand can call it directly.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;
    using res = DALLETRA.Resources;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.PauseProjectMenuItemViewModel")]
    internal sealed class PauseProjectMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        private IRuntimeManager m_manager;

        [ImportingConstructor]
        public PauseProjectMenuItemViewModel(IMediator mediator, IRuntimeManager manager, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(manager, "manager");

            m_manager = manager;
            this.Header = res.TextResources.MenuItem_PauseProject_Name;
        }

        /// <summary>
        /// Wraps, not replaces, the base arbiter, so the base arbiter's conditions stay in the
        /// chain alongside the pause-specific decorator.
        /// </summary>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new CanPauseProjectArbiterDecorator(baseArbiter, Mediator, this.Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // Runs only when the arbiter chain allows it; the actual pausing is delegated to the
            // runtime manager.
            m_manager.Pause();
        }
    }
}
