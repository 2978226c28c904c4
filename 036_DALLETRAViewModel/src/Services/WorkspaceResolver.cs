/*
 * Keeps a root workspace tree, ProjectWorkspace, that mirrors the project's feature-group
 * hierarchy, with workspaces looked up by hierarchical name. New workspaces are built by
 * broadcasting an "AcquireWorkspace" message so colleagues can fill a WorkspaceInfo; any state
 * already stored in the root tree for the same groups is then merged in. Four mediator handlers
 * keep the tree in step with renames, password entry, and removal or re-adding of groups. A
 * removed child workspace is held in m_workspaceCache until its group returns. SetWorkspace must
 * run first, because MergeWorkspaces and AddWorkspace throw while ProjectWorkspace is null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Workspace;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// A service that converts between digital models and their equivalent
    /// workspace.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(IWorkspaceResolver))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class WorkspaceResolver : IWorkspaceResolver
    {
        //===============================================================================================
        // Fields
        //===============================================================================================

        private IPasswordPromptNegationManager m_promptNegationManager;

        //===============================================================================================
        // Constructors
        //===============================================================================================
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceResolver"/> class.
        /// </summary>
        /// <param name="mediator">A mediator through which non-compositional communication can occur</param>
        /// <param name="promptNegationManager">A service that attempts to prevent prompts from being showns.</param>
        [ImportingConstructor]
        public WorkspaceResolver(IMediator mediator, IPasswordPromptNegationManager promptNegationManager)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(promptNegationManager, "promptNegationManager");

            Mediator = mediator;
            m_promptNegationManager = promptNegationManager;

            // These handlers are the only way the tree learns of feature changes made elsewhere;
            // each one reads or changes ProjectWorkspace or m_workspaceCache.
            mediator.RegisterHandler<FeatureNameChangeInfo>(
                "FeatureNameChanged", ChangeWorkspaceName);

            mediator.RegisterHandler<IProject>(
                "ProjectPasswordSupplied", HydrateWorkspace);

            mediator.RegisterHandler<IFeatureGroup>(
                "FeatureGroupAdded", TransferWorkspaceFromCache);

            mediator.RegisterHandler<FeatureGroupPair>(
                "FeatureGroupRemoved", RemoveAndCacheWorkspace);
        }

        //===============================================================================================
        // Methods
        //===============================================================================================
        
        private void ChangeWorkspaceName(FeatureNameChangeInfo info)
        {
            // The stored workspace still carries the group's old name, so the lookup path is the
            // feature's current hierarchical name with its last segment replaced by OldName. For
            // example, {"A","New"} renamed from "Old" is searched as {"A","Old"}.
            var rootWorkspace = ProjectWorkspace;

            var feature = info.Feature;
            var hierarchicalName = feature
                .GetHierarchicalName()
                .ToArray();

            // Only feature groups have workspaces here; renames of any other feature are ignored,
            // as are all renames before a root workspace exists.
            var group = feature as IFeatureGroup;
            if (rootWorkspace != null && group != null)
            {
                // ToArray produced a new array, so overwriting its last element leaves the
                // feature's own name untouched.
                hierarchicalName[hierarchicalName.Length - 1] = info.OldName;
                // Unlike FindOrCreateRepresentativeWorkspace, which passes true, this lookup
                // passes false.
                var workspace = rootWorkspace.Find(hierarchicalName, false);
                if (workspace != null)
                {
                    workspace.Name = group.Name;
                }
            }
        }

        /// <summary>
        /// When a password for the project is supplied, the stored workspace for that project is
        /// hydrated against the project's root group. Nothing happens if no root tree or no
        /// matching workspace exists.
        /// </summary>
        private void HydrateWorkspace(IProject project)
        {
            var workspace = FindWorkspace(project);
            if (workspace != null)
            {
                var group = project
                    .GetRoot();

                // The hydration runs through the prompt negation manager rather than being called
                // directly.
                m_promptNegationManager.PerformPromptFreeOperation(() =>
                    workspace.Hydrate(group)
                );
            }
        }
        
        /// <summary>
        /// Gets the mediator.
        /// </summary>
        public IMediator Mediator { get; private set; }
        
        /// <summary>
        /// Gets the workspace for the given project.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <returns>
        /// The workspace.
        /// </returns>
        public Workspace.Workspace GetWorkspace(IProject project)
        {
            // The workspace is built fresh from what colleagues supply, then overlaid with any
            // state stored in the root tree under the project's hierarchical name.
            WorkspaceInfo info = new WorkspaceInfo(project);
            var workspace = GetWorkspace(info);

            FindWorkspaceAndMerge(project, workspace);

            return workspace;
        }

        private void FindWorkspaceAndMerge(IFeatureGroup group, Workspace.Workspace workspace)
        {
            Workspace.Workspace found = FindWorkspace(group);
            if (found != null)
            {
                workspace.Merge(found);
            }
        }

        private Workspace.Workspace FindWorkspace(IFeatureGroup group)
        {
            var projectWorkspace = ProjectWorkspace;
            if (projectWorkspace != null)
            {
                return projectWorkspace.Find(group.GetHierarchicalName().ToArray(), false);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the workspace for the given features and connections.
        /// </summary>
        /// <param name="features">The features.</param>
        /// <param name="connections">The connections.</param>
        /// <param name="context">
        /// The context in which the workspace is being retrieved.
        /// </param>
        /// <returns>
        /// The workspace.
        /// </returns>
        public Workspace.Workspace GetWorkspace(IFeature[] features, Connection[] connections, WorkspaceOperationContext context)
        {
            WorkspaceInfo info = new WorkspaceInfo(features, connections, context);
            var workspace = GetWorkspace(info);

            // Each feature group among the features must have a child workspace whose FeatureGroup
            // is that group; otherwise First throws InvalidOperationException. Each such child
            // then receives the stored state for its group.
            foreach (var group in features.OfType<IFeatureGroup>())
            {
                var foundWorkspace = workspace.ChildWorkspaces
                    .First(c => c.FeatureGroup == group);
                FindWorkspaceAndMerge(group, foundWorkspace);
            }

            return workspace;
        }

        private Workspace.Workspace GetWorkspace(WorkspaceInfo info)
        {
            // Handlers of "AcquireWorkspace" fill info. Create then reads
            // info.WorkspacePropertiesSet, and only the first workspace it yields is returned.
            Mediator.NotifyColleagues("AcquireWorkspace", info);

            return Workspace.Workspace.Create(info.WorkspacePropertiesSet).First();
        }
        
        /// <summary>
        /// Sets the workspace.
        /// </summary>
        /// <param name="project">The project.</param>
        /// <param name="workspace">The workspace.</param>
        public void SetWorkspace(IProject project, Workspace.Workspace workspace)
        {
            // Cached children were detached from the previous tree. Clearing them prevents
            // TransferWorkspaceFromCache from adding them into the new one.
            m_workspaceCache.Clear();
            if (workspace != null)
            {
                workspace.Hydrate(project);
            }

            // A null workspace becomes an empty root named after the project, so ProjectWorkspace
            // is never null after this call.
            var rootWorkspace = workspace ?? Workspace.Workspace.CreateEmpty(project.Name);
            ProjectWorkspace = rootWorkspace;
        }
        
        /// <summary>
        /// Gets the root workspace for the project. 
        /// </summary>
        /// <value>The project's workspace.</value>
        public Workspace.Workspace ProjectWorkspace { get; private set; }

        /// <summary>
        /// Merges the workspaces, creating a mirrored workspace of the group in
        /// the root workspace (if it does not exist). 
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="info">The information.</param>
        public void MergeWorkspaces(IFeatureGroup group, WorkspaceMergeInfo info)
        {
            // The representative workspace in the root tree is found, or created if missing,
            // before info.Workspace is renamed and hydrated. info.Workspace is used without a null
            // check, so it must be set. Its contents are then merged into the representative.
            var representativeWorkspace = FindOrCreateRepresentativeWorkspace(group);
            var parentWorkspace = info.Workspace;
            parentWorkspace.Name = group.Name;
            parentWorkspace.Hydrate(group, info.Features, info.ConnectorPairs);

            representativeWorkspace.Merge(parentWorkspace);
        }

        private Workspace.Workspace FindOrCreateRepresentativeWorkspace(IFeatureGroup group)
        {
            var theWorkspace = ProjectWorkspace;
            if (theWorkspace == null)
            {
                // Reached when SetWorkspace has not yet been called.
                throw new InvalidOperationException();
            }

            var hierarchicalName = group.GetHierarchicalName().ToArray();
            return theWorkspace.Find(hierarchicalName, true);
        }

        /// <summary>
        /// Adds a child workspace to the workspace that represents the supplied
        /// group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="info">The information.</param>
        public void AddWorkspace(IFeatureGroup group, WorkspaceMergeInfo info)
        {
            var representativeWorkspace = FindOrCreateRepresentativeWorkspace(group);
            // The incoming child is wrapped in a new workspace named after the group. That wrapper
            // is hydrated and merged into the representative. When info.Workspace is null, nothing
            // is added.
            var newWorkspace = Workspace.Workspace.CreateEmpty(group.Name);
            var childWorkspace = info.Workspace;
            if (childWorkspace != null)
            {
                // Any exception from adding, hydrating or merging is discarded, and the call
                // returns normally.
                try
                {
                    newWorkspace.Add(childWorkspace);
                    newWorkspace.Hydrate(group, info.Features, info.ConnectorPairs);
                    representativeWorkspace.Merge(newWorkspace);
                }
                catch { }
            }
        }
        
        /// <summary>
        /// Gets the workspace properties for the specified subject.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="subject">The subject.</param>
        /// <returns>
        /// The workspace properties.
        /// </returns>
        /// <remarks>
        /// Callers of this method should bear in mind that the workspace properties
        /// will be removed, and may need to be restored to a workspace afterwards.
        /// </remarks>
        public T GetWorkspaceProperties<T>(object subject) 
            where T : WorkspaceProperties
        {
            // With no root tree there is nothing to search, and null is returned.
            var masterWorkspace = ProjectWorkspace;
            if (masterWorkspace == null)
            {
                return null;
            }

            return GetWorkspaceProperties<T>(masterWorkspace, subject);
        }

        /// <summary>
        /// The search is depth first. A workspace's own properties are checked before its
        /// children's, and the first match is removed from its workspace and returned, so a second
        /// call for the same subject will not find it again.
        /// </summary>
        private T GetWorkspaceProperties<T>(Workspace.Workspace workspace, object subject)
            where T : WorkspaceProperties
        {
            foreach (var properties in workspace.PropertiesSet.OfType<T>())
            {
                if (properties.Subject == subject)
                {
                    workspace.Remove(properties);
                    return properties;
                }
            }

            foreach (var child in workspace.ChildWorkspaces)
            {
                var found = GetWorkspaceProperties<T>(child, subject);
                if (found != null)
                {
                    return found;
                }
            }
            
            return null;
        }

        /// <summary>
        /// The key is the removed child group. The value is the child workspace detached from its
        /// parent, kept until that same group is added again.
        /// </summary>
        private Dictionary<IFeatureGroup, Workspace.Workspace> m_workspaceCache = new Dictionary<IFeatureGroup, Workspace.Workspace>();
        
        /// <summary>
        /// The cache entry is removed before re-attaching, so a later add of the same group finds
        /// nothing to transfer. The parent's representative is created if missing; this throws
        /// InvalidOperationException if no root tree has been set.
        /// </summary>
        private void TransferWorkspaceFromCache(IFeatureGroup group)
        {
            Workspace.Workspace ws;
            if (m_workspaceCache.TryGetValue(group, out ws))
            {
                m_workspaceCache.Remove(group);

                var parentWs = FindOrCreateRepresentativeWorkspace(group.Parent);
                if (parentWs != null)
                {
                    parentWs.Add(ws);
                }
            }
        }

        /// <summary>
        /// The parent workspace is looked up without being created; if it is absent, nothing is
        /// cached.
        /// </summary>
        private void RemoveAndCacheWorkspace(FeatureGroupPair pair)
        {
            var ws = FindWorkspace(pair.Parent);
            if (ws == null)
            {
                return;
            }

            // The child is matched by name among the parent's direct children. For example,
            // removing group "B" from "A" detaches the first child of A's workspace named "B".
            // That workspace is stored under the group object, replacing any earlier entry for it.
            var childName = pair.Child.Name;
            var childWs = ws.ChildWorkspaces.FirstOrDefault(
                w => w.Name == childName);
            if (childWs != null)
            {
                m_workspaceCache[pair.Child] = childWs;
                ws.Remove(childWs);
            }
        }
    }
}
