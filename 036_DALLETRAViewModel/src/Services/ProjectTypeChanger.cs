/*
 * Changes the current project's type by creating a new project and moving everything from the old
 * one into it. The current project comes from the most recent "SetCurrentProject" message. The run
 * stops without changes if there is no such message, its project is null, or no new project is
 * created. Features, their interconnections and the connections on the input, output, entry and
 * exit points are carried over, along with the name and a copy of the workspace. A new
 * "SetCurrentProject" message then announces the swap.
 */
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Workspace;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Shared creation gives all importers one instance.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IProjectTypeChanger))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class ProjectTypeChanger : IProjectTypeChanger
    {
        private INewProjectCoordinator m_newProjectCoordinator;
        private IMostRecentMessageCache m_mostRecentMessageCache;
        private IWorkspaceResolver m_resolver;
        private IMediator m_mediator;
        private IPasswordPromptNegationManager m_manager;

        [ImportingConstructor]
        public ProjectTypeChanger(INewProjectCoordinator npc, IMostRecentMessageCache mrmc, IWorkspaceResolver resolver, IMediator mediator, IPasswordPromptNegationManager manager)
        {
            ArgumentValidator.CheckForNullReference(npc, "npc");
            ArgumentValidator.CheckForNullReference(mrmc, "mrmc");
            ArgumentValidator.CheckForNullReference(resolver, "resolver");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(manager, "manager");

            m_newProjectCoordinator = npc;
            m_mostRecentMessageCache = mrmc;
            m_resolver = resolver;
            m_mediator = mediator;
            m_manager = manager;
        }

        public void ChangeCurrentProjectType()
        {
            SetCurrentProjectInfo info;
            if (!m_mostRecentMessageCache.GetMostRecentMessage<SetCurrentProjectInfo>("SetCurrentProject", out info)) { return; }
            var oldProject = SetCurrentProjectInfo.GetProject(info);

            if (oldProject == null) { return; }
            IProject newProject = m_newProjectCoordinator.SelectAndCreate();
            if (newProject == null) { return; }

            // The workspace is cloned before the old project's entry is set to null. This way the
            // new project gets a copy, while the old project is left with none.
            var workspace = m_resolver.GetWorkspace(oldProject).Clone();
            m_resolver.SetWorkspace(oldProject, null);
            SwapContentsAndConnections(oldProject, newProject);
            newProject.Name = oldProject.Name;

            //we need to block prompts because the project name may have already been set
            m_manager.PerformPromptFreeOperation(() =>
            {
                m_resolver.SetWorkspace(newProject, workspace);
            });

            m_mediator.NotifyColleagues("SetCurrentProject", new SetCurrentProjectInfo(newProject, ProjectJustification.ChangedProjectType));
        }

        private void SwapContentsAndConnections(IProject fromProject, IProject toProject)
        {
            // Interconnections are captured while all features are still in the old project, then
            // connected again after the move.
            var features = fromProject.GetFeatures();
            var interconnections = features.GetInterconnections();

            // Each Disconnect yields the connections taken off a boundary connector of
            // fromProject. They are replayed onto the same-named connector of toProject once the
            // features have moved.
            var plugConnections = fromProject.Input.Disconnect();
            var socketConnections = fromProject.Output.Disconnect();
            var exitPointPlugConnections = fromProject.ExitPoint.Disconnect();
            var entryPointSocketConnections = fromProject.EntryPoint.Disconnect();

            foreach (var feature in features)
            {
                fromProject.Remove(feature);
                toProject.Add(feature);
            }

            foreach (var connection in interconnections)
            {
                // Each captured pair is connected again, socket to plug, now that both ends belong
                // to toProject.
                connection.Socket.Connect(connection.Plug);
            }

            foreach (var plug in plugConnections)
            {
                toProject.Input.Connect(plug);
            }

            foreach (var socket in socketConnections)
            {
                toProject.Output.Connect(socket);
            }

            foreach (var plug in exitPointPlugConnections)
            {
                toProject.ExitPoint.Connect(plug);
            }

            foreach (var socket in entryPointSocketConnections)
            {
                toProject.EntryPoint.Connect(socket);
            }
        }
    }
}
