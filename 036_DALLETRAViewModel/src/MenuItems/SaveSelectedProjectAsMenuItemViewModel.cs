/*
 * Adds a menu command that saves a copy of the single selected project to a new location.
 * GetArbiter decides when the command is enabled. ExecuteCommand then reads the project back from
 * that arbiter, finds its workspace, and hands a detached clone to the project store together with
 * the coordinator's current directory.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.Serialization;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.ViewModel.Workspace;

    [ExportViewModel("DALLETRA.ViewModel.SaveSelectedProjectAsMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class SaveSelectedProjectAsMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        private IWorkspaceResolver m_resolver;
        private IProjectStore m_store;
        private IDirectoryCoordinator m_coordinator;

        [ImportingConstructor]
        public SaveSelectedProjectAsMenuItemViewModel(IMediator mediator, IWorkspaceResolver resolver, IMostRecentMessageCache cache, IProjectStore store, IDirectoryCoordinator coordinator)
            : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(resolver, "resolver");
            ArgumentValidator.CheckForNullReference(store, "store");
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");

            m_resolver = resolver;
            m_store = store;
            m_coordinator = coordinator;
            this.Header = TextResources.MenuItem_SaveSelectedProjectAs_Name;
        }

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // The not-running check wraps the base arbiter, and the sole-selection check wraps
            // that, so the sole-selection check is outermost. GetProject relies on this order: it
            // casts CanExecuteCommandArbiter to SoleSelectedProjectArbiterDecorator, and with any
            // other outer type that cast would yield null.
            var projectRunningArbiter = new ProjectIsNotRunningArbiterDecorator(baseArbiter, Mediator, Cache);
            return new SoleSelectedProjectArbiterDecorator(projectRunningArbiter, Mediator, Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            IProject project = GetProject();
            Workspace workspace = m_resolver.GetWorkspace(project);
            PerformSaveOperation(m_store, project, workspace);
        }

        private IProject GetProject()
        {
            var arbiter = base.CanExecuteCommandArbiter as SoleSelectedProjectArbiterDecorator;
            return arbiter.SoleSelectedProject;
        }

        private void PerformSaveOperation(IProjectStore store, IProject project, Workspace workspace)
        {
            // Clone the project.  need to update the model so that it can participate in the
            // document tracking scheme
            var clone = SerializationUtil.Clone(project);

            // The clone is removed from its parent group, if it has one, so the copy is saved on
            // its own.
            IFeatureGroup parent = clone.Parent;

            if (parent != null)
                parent.Remove(clone);

            store.SaveAs(clone, workspace, m_coordinator.CurrentDirectory, null, false);
        }
    }
}
