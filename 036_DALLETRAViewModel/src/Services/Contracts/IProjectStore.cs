/*
 * Saves a project together with its Workspace and loads one by file path, giving the
 * OpenedProjectInfo that IProjectAssimilator accepts.
 */
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Workspace;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IProjectStore
    {
        bool Save(IProject project, Workspace.Workspace workspace);
        /// <summary>
        /// fileName defaults to null and isCurrentProject to true, so a call that passes only the
        /// project, workspace and directory uses both defaults.
        /// </summary>
        bool SaveAs(IProject project, Workspace.Workspace workspace, string initialDirectory, string fileName = null, bool isCurrentProject = true);
        OpenedProjectInfo Load(string filePath);
        OpenedProjectInfo Load(string filePath, bool suppressMessages);
    }
}
