using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Replaces the current project with a new one of the type the user chooses, as the start
    /// page and File, New do.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IProjectCreator))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ProjectCreator : IProjectCreator
    {
        private INewProjectCoordinator m_coordinator;
        private IProjectAssimilator m_assimilator;
        private IDirtyMonitor m_monitor;

        [ImportingConstructor]
        public ProjectCreator(
            INewProjectCoordinator coordinator,
            IProjectAssimilator assimilator,
            [Import("DirtyProjectMonitor", typeof(IDirtyMonitor))]
            IDirtyMonitor monitor)
        {
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");
            ArgumentValidator.CheckForNullReference(assimilator, "assimilator");
            ArgumentValidator.CheckForNullReference(monitor, "monitor");

            m_coordinator = coordinator;
            m_assimilator = assimilator;
            m_monitor = monitor;
        }

        /// <summary>
        /// The current project may keep or save its changes first; if it may not close, or the
        /// user chooses no project type, the current project stays.
        /// </summary>
        public void CreateProject()
        {
            if (m_monitor.CanClose())
            {
                IProject project = m_coordinator.SelectAndCreate();
                if (project != null)
                {
                    m_assimilator.Assimilate(new OpenedProjectInfo { Project = project });
                }
            }
        }
    }
}
