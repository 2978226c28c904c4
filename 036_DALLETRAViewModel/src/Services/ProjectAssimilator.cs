/*
 * Makes an opened project the current one. It clears Connection, records the project's workspace
 * and file path, and then announces the project with a SetCurrentProject message.
 * ProjectAssimilationInProgress is sent as true before these steps and as false afterwards, from a
 * finally block. The steps run through PerformLongOperation, which runs them directly when no
 * long-operation service has been imported.
 */
using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Connections;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.MefSingleton, typeof(IProjectAssimilator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ProjectAssimilator : LongOperationPerformer, IProjectAssimilator
    {
        [ImportingConstructor]
        public ProjectAssimilator(
            IWorkspaceResolver resolver,
            IMediator mediator,
            IDirectoryCoordinator coordinator)
        {
            ArgumentValidator.CheckForNullReference(resolver, "resolver");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");

            m_resolver = resolver;
            m_mediator = mediator;
            m_coordinator = coordinator;
        }

        #region Implementation of IProjectAssimilator

        public void Assimilate(OpenedProjectInfo info)
        {
            IProject project = info.Project;

            // A null project returns before any message is sent, so listeners see neither the
            // in-progress true nor the false.
            if (project == null)
            {
                return;
            }

            try
            {
                // The true message is inside the try, so the closing false is still sent if this
                // notification or any later step throws.
                m_mediator.NotifyColleagues<object>("ProjectAssimilationInProgress", true);
                PerformLongOperation(delegate()
                {
                    Connection.Clear();
                    // The workspace and path are stored before SetCurrentProject is sent, so
                    // handlers of that message, such as the save monitor, resolve the new
                    // workspace and title.
                    m_resolver.SetWorkspace(project, info.Workspace);
                    m_coordinator.SetCurrentProjectPath(project, info.FilePath);
                    m_mediator.NotifyColleagues("SetCurrentProject", new SetCurrentProjectInfo(project));
                }
                );
            }
            finally
            {
                m_mediator.NotifyColleagues<object>("ProjectAssimilationInProgress", false);
            }
        }

        #endregion

        #region Fields

        private IWorkspaceResolver m_resolver;
        private IMediator m_mediator;
        private IDirectoryCoordinator m_coordinator;

        #endregion
    }
}
