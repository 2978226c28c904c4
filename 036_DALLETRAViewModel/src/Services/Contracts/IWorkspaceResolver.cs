/*
 * Links projects and feature groups to their workspaces: it gets, sets, merges and adds them and
 * returns typed workspace properties for a subject.
 */
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Workspace;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IWorkspaceResolver
    {
        Workspace.Workspace GetWorkspace(IProject project);
        /// <summary>
        /// Builds a workspace for a given set of features and connections, with the context
        /// choosing between Persist, Copy or NotSet.
        /// </summary>
        Workspace.Workspace GetWorkspace(IFeature[] features, Connection[] connections, WorkspaceOperationContext context);
        void SetWorkspace(IProject project, Workspace.Workspace workspace);
        void MergeWorkspaces(IFeatureGroup group, WorkspaceMergeInfo info);
        void AddWorkspace(IFeatureGroup group, WorkspaceMergeInfo info);
        /// <summary>
        /// The subject is typed as object, and the caller picks the WorkspaceProperties subtype it
        /// expects back.
        /// </summary>
        T GetWorkspaceProperties<T>(object subject) where T : WorkspaceProperties;
    }
}
