/*
 * Builds workspace trees from the hierarchical names of feature groups, and later attaches
 * property sets to those workspaces by group. Names are read for each group, ordered shortest
 * first, and any leading name shared by every group is stripped repeatedly. Each group then
 * attaches to a workspace that an existing tree finds for its path, or else starts a new top-level
 * workspace named after its last name. AddWorkspacePropertiesSets searches the trees depth-first
 * by group reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Workspace
{
    internal class WorkspaceHierarchyCreator
    {
        public Workspace[] CreateHierarchies(IFeatureGroup[] groups)
        {
            // A stable sort by path length turns shorter paths into workspaces before longer ones
            // are looked up.
            var groupNamesSet = groups
                .Select(g => new GroupNames { Group = g, Names = GetNames(g) })
                .OrderBy(gn => gn.Names.Length)
                .ToArray();

            Truncate(groupNamesSet);
            List<Workspace> workspaces = new List<Workspace>();
            foreach (var gn in groupNamesSet)
            {
                CreateWorkspace(workspaces, gn);
            }
            return workspaces.ToArray();
        }

        private static void Truncate(GroupNames[] groupNamesSet)
        {
            // Example: [Root, A] and [Root, B, C] become [A] and [B, C], then stop because [A] has
            // a single name. A lone group keeps only its last name, and an empty array stops at
            // once because Distinct().Count() is 0.
            bool isTruncatable = groupNamesSet.All(gn => gn.Names.Length > 1);
            bool haveSameFirstNames = isTruncatable && groupNamesSet.Select(gn => gn.Names.First()).Distinct().Count() == 1;
            if (haveSameFirstNames)
            {
                for (int i = 0; i < groupNamesSet.Length; i++)
                {
                    // The struct is updated in place through the array index; copying an element
                    // into a local first would change only the copy.
                    groupNamesSet[i].Names = groupNamesSet[i].Names.Skip(1).ToArray();
                }
                Truncate(groupNamesSet);
            }
        }

        private static Workspace CreateWorkspace(List<Workspace> workspaces, GroupNames groupNames)
        {
            var group = groupNames.Group;
            var names = groupNames.Names;
            Workspace ws = null;
            foreach (Workspace existingWs in workspaces)
            {
                // The first top-level workspace whose Find returns a match receives the group, and
                // no new workspace is added.
                ws = existingWs.Find(names, true);
                if (ws != null)
                {
                    ws.FeatureGroup = group;
                    break;
                }
            }
            if (ws == null)
            {
                ws = new Workspace { FeatureGroup = group, Name = names.Last() };
                workspaces.Add(ws);
            }
            return ws;
        }

        static string[] GetNames(IFeatureGroup group)
        {
            return group.GetHierarchicalName().ToArray();
        }

        public void AddWorkspacePropertiesSets(Dictionary<IFeatureGroup, List<WorkspaceProperties>> dic, Workspace[] workspaces)
        {
            //Assign dic properties to results
            foreach (var item in dic)
            {
                var ws = Find(item.Key, workspaces);
                // Groups with no workspace anywhere in the trees are skipped.
                if (ws != null)
                {
                    ws.AddRange(item.Value);
                }
            }
        }

        private static Workspace Find(IFeatureGroup group, Workspace[] workspaces)
        {
            foreach (var item in workspaces)
            {
                // Reference equality; the first match in depth-first order wins.
                if (item.FeatureGroup == group)
                {
                    return item;
                }
                var child = Find(group, item.ChildWorkspaces);
                if (child != null)
                {
                    return child;
                }
            }
            return null;
        }

        struct GroupNames
        {
            public IFeatureGroup Group { get; set; }
            public string[] Names { get; set; }
        }
    }
}
