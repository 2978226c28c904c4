/*
 * Models a tree of named workspaces, each holding property sets and child workspaces, and links
 * that tree to live feature groups. Create buckets the sets by placeholder group, builds
 * hierarchies for the distinct groups and hands the sets to them. Hydrate walks the tree from the
 * top, linking each node to a group found by name and removing property sets that are not
 * recognised. A node left with no sets and no children detaches from its parent, which can cascade
 * upward.
 */
namespace DALLETRA.ViewModel.Workspace
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TransformFramework.Server;
    using Reference;

    /// <summary>
    /// base ViewModel class to represent a physical workspace and its 
    /// content
    /// </summary>
    [Serializable]
    public sealed class Workspace
    {
        /// <summary>
        /// Only the name is set; the new workspace has no parent, group, children or property sets.
        /// </summary>
        public static Workspace CreateEmpty(string name)
        {
            return new Workspace
            {
                Name = name
            };
        }

        public static Workspace[] Create(WorkspaceProperties[] propertiesSet)
        {
            Dictionary<IFeatureGroup, List<WorkspaceProperties>> dic = CreateDictionary(propertiesSet);
            return CreateWorkspaces(dic);
        }

        /// <summary>
        /// Buckets the sets in input order: with A(g1), B(g2), C(g1) the result is g1 → [A, C] and
        /// g2 → [B]. Each placeholder must be non-null, since dictionary keys cannot be null.
        /// </summary>
        private static Dictionary<IFeatureGroup, List<WorkspaceProperties>> CreateDictionary(WorkspaceProperties[] propertiesSet)
        {
            Dictionary<IFeatureGroup, List<WorkspaceProperties>> dic =
                new Dictionary<IFeatureGroup, List<WorkspaceProperties>>();

            IFeatureGroup placeholder;
            List<WorkspaceProperties> list;
            foreach (WorkspaceProperties wp in propertiesSet)
            {
                placeholder = wp.Placeholder;
                if (!dic.TryGetValue(placeholder, out list))
                {
                    list = new List<WorkspaceProperties>();
                    dic[placeholder] = list;
                }
                list.Add(wp);
            }

            return dic;
        }

        private static Workspace[] CreateWorkspaces(Dictionary<IFeatureGroup, List<WorkspaceProperties>> dic)
        {
            WorkspaceHierarchyCreator c = new WorkspaceHierarchyCreator();
            // The hierarchies are built from the distinct groups alone, before any property set is
            // attached.
            Workspace[] workspaces = c.CreateHierarchies(dic.Keys.ToArray());
            c.AddWorkspacePropertiesSets(dic, workspaces);
            return workspaces;
        }

        /// <summary>
        /// Left out of serialization, so a deserialized copy has no link until Hydrate runs.
        /// </summary>
        [NonSerialized]
        private IFeatureGroup m_featureGroup;

        #region construct-destruct

        internal Workspace()
        {
        }

        #endregion

        #region properties

        public IFeatureGroup FeatureGroup
        {
            get
            {
                return m_featureGroup;
            }
            internal set
            {
                m_featureGroup = value;
            }
        }
        #endregion properties

        #region overrides

        #endregion overrides

        #region ViewModel methods

        /// <summary>
        /// Top-down: this node is linked before its children, so each child can look its group up
        /// under Parent.FeatureGroup. Every child gets the same root, but only a one-level node
        /// compares its name with it.
        /// </summary>
        public void Hydrate(IFeatureGroup root)
        {
            SetFeatureGroup(root);
            HydratePropertiesSet(FeatureGroup);

            foreach (Workspace w in ChildWorkspaces)
            {
                w.Hydrate(root);
            }
        }

        /// <summary>
        /// An existing link is kept. A one-level name equal to the root's name takes the root.
        /// Otherwise the group is looked up by name inside the parent's group, so B under A linked
        /// to root A gets A.GetFeature("B"). The result is null when the feature is not a group.
        /// </summary>
        private void SetFeatureGroup(IFeatureGroup root)
        {
            if (FeatureGroup != null)
            {
                return;
            }

            string[] hierarchicalName = GetHierarchicalName();
            if (hierarchicalName.Length == 1 && hierarchicalName[0] == root.Name)
            {
                FeatureGroup = root;
            }
            else
            {
                // A top-level workspace whose name differs from the root's name reaches this line
                // with no parent and stays unlinked.
                IFeatureGroup ig = Parent?.FeatureGroup;
                FeatureGroup = ig == null ? null : ig.GetFeature(Name) as IFeatureGroup;
            }
        }

        /// <summary>
        /// Loops over a copy of the set list, so removing a set during the loop does not break
        /// enumeration. A removal that empties this node detaches it from its parent.
        /// </summary>
        private void HydratePropertiesSet(IFeatureGroup group)
        {
            WorkspacePropertiesHydrationResult result;
            foreach (WorkspaceProperties wp in PropertiesSet)
            {
                result = wp.Hydrate(group);
                if (result == WorkspacePropertiesHydrationResult.NotRecognised)
                {
                    this.Remove(wp);
                }
            }
        }

        /// <summary>
        /// This node is linked through the root as above, while each child is matched by name among
        /// the groups in features.
        /// </summary>
        public void Hydrate(IFeatureGroup root, IFeature[] features, ConnectorPair[] connectorPairs)
        {
            SetFeatureGroup(root);
            HydratePropertiesSet(features, connectorPairs);
            foreach (Workspace w in ChildWorkspaces)
            {
                w.Hydrate(features);
            }
        }

        private void HydratePropertiesSet(IFeature[] features, ConnectorPair[] connectorPairs)
        {
            WorkspacePropertiesHydrationResult result;
            foreach (WorkspaceProperties wp in PropertiesSet)
            {
                result = wp.Hydrate(features, connectorPairs);
                if (result == WorkspacePropertiesHydrationResult.NotRecognised)
                {
                    this.Remove(wp);
                }
            }
        }

        /// <summary>
        /// Unlike SetFeatureGroup, this overwrites any link, and the match is by name alone, at any
        /// depth. The children then take their group by name from inside this one, and they stay
        /// unlinked if none matched here.
        /// </summary>
        private void Hydrate(IFeature[] features)
        {
            this.FeatureGroup = features.OfType<IFeatureGroup>().FirstOrDefault(fg => fg.Name == this.Name);
            HydratePropertiesSet(this.FeatureGroup);
            foreach (Workspace w in ChildWorkspaces)
            {
                w.Hydrate(this.FeatureGroup);
            }
        }

        private string m_name;
        /// <summary>
        /// The new name is passed only to this node's own sets, not to those of its children.
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
                foreach (WorkspaceProperties wp in this.PropertiesSet)
                {
                    wp.PlaceholderNameChanged(value);
                }
            }
        }

        private Workspace m_parent;
        /// <summary>
        /// Add and Remove keep this in step with the child lists; setting it directly updates no
        /// list.
        /// </summary>
        public Workspace Parent
        {
            get
            {
                return m_parent;
            }
            set
            {
                m_parent = value;
            }
        }

        /// <summary>
        /// A child with no group is always appended, even when one with an equal name is already
        /// present. A child linked to a group that an existing child already holds is merged into
        /// that child and never gets this node as its parent.
        /// </summary>
        public void Add(Workspace workspace)
        {
            IFeatureGroup fg = workspace.FeatureGroup;
            if (fg == null)
            {
                m_childWorkspaces.Add(workspace);
                workspace.Parent = this;
                return;
            }

            Workspace match = m_childWorkspaces.FirstOrDefault(w => w.FeatureGroup == fg);
            if (match == null)
            {
                m_childWorkspaces.Add(workspace);
                workspace.Parent = this;
            }
            else
            {
                match.Merge(workspace);
            }
        }

        /// <summary>
        /// Only a child that is actually held here is detached; if that leaves this node empty, the
        /// node removes itself from its own parent.
        /// </summary>
        public void Remove(Workspace workspace)
        {
            if (m_childWorkspaces.Remove(workspace))
            {
                workspace.Parent = null;
                RemoveFromParentIfEmpty();
            }
        }

        private List<Workspace> m_childWorkspaces = new List<Workspace>();
        public Workspace[] ChildWorkspaces
        {
            get
            {
                return m_childWorkspaces.ToArray();
            }
        }

        /// <summary>
        /// Incoming sets are compared only with those held before the call, so two matching
        /// incoming sets are both added.
        /// </summary>
        public void AddRange(IEnumerable<WorkspaceProperties> propertiesSet)
        {
            WorkspaceProperties[] wps = m_workspacePropertySet.ToArray();
            WorkspaceProperties r;
            foreach (WorkspaceProperties wp1 in propertiesSet)
            {
                r = wps.FirstOrDefault(wp2 => wp1.Matches(wp2));
                if (r == null)
                {
                    m_workspacePropertySet.Add(wp1);
                }
            }
        }

        public void Remove(WorkspaceProperties properties)
        {
            m_workspacePropertySet.Remove(properties);
            RemoveFromParentIfEmpty();
        }

        private void RemoveFromParentIfEmpty()
        {
            if (IsEmpty)
            {
                Parent?.Remove(this);
            }
        }

        public bool IsEmpty
        {
            get
            {
                return m_workspacePropertySet.Count == 0 &&
                    m_childWorkspaces.Count == 0;
            }
        }

        private List<WorkspaceProperties> m_workspacePropertySet = new List<WorkspaceProperties>();
        public WorkspaceProperties[] PropertiesSet
        {
            get
            {
                return m_workspacePropertySet.ToArray();
            }
        }

        /// <summary>
        /// The first name is matched against this node itself. Find(["A","B","C"], true) on A,
        /// whose only child is B, has B create C and returns C. The first child that matches in
        /// depth wins.
        /// </summary>
        public Workspace Find(string[] names, bool createIfNecessary = false)
        {
            if (names == null || names.Length == 0 || names[0] != this.Name)
            {
                return null;
            }

            names = names.Skip(1).Take(names.Length - 1).ToArray();
            if (names.Length == 0)
            {
                return this;
            }

            Workspace result;
            foreach (Workspace child in m_childWorkspaces)
            {
                result = child.Find(names, createIfNecessary);
                if (result != null)
                {
                    return result;
                }
            }

            if (!createIfNecessary)
            {
                return null;
            }
            return CreateHierarchy(names);
        }

        /// <summary>
        /// Creates one node per name, each a child of the one before, and returns the deepest. An
        /// empty list returns null, which ends the recursion. New nodes have no group, so Add
        /// always appends them.
        /// </summary>
        private Workspace CreateHierarchy(string[] names)
        {
            if (names.Length == 0)
            {
                return null;
            }

            Workspace workspace =
                new Workspace
                {
                    Name = names[0]
                };
            this.Add(workspace);

            Workspace deeper = workspace.CreateHierarchy(names.Skip(1).Take(names.Length - 1).ToArray());
            return deeper == null ?
                workspace :
                deeper;
        }

        /// <summary>
        /// Ordered from the top down, for example ["A","B","C"] for C under B under A.
        /// </summary>
        public string[] GetHierarchicalName()
        {
            Workspace[] parents = GetThisAndParents();
            return parents.Select(w => w.Name).ToArray();
        }

        private Workspace[] GetThisAndParents()
        {
            List<Workspace> list = new List<Workspace>();
            for (Workspace w = this; w != null; w = w.Parent)
            {
                list.Add(w);
            }

            // The walk collects this node first, so the list is reversed to put the top node
            // first.
            return list.Reverse<Workspace>().ToArray();
        }

        /// <summary>
        /// Sets pass through AddRange's match check and children through Add, so children linked to
        /// the same group are merged recursively. The lists in other are not cleared.
        /// </summary>
        public void Merge(Workspace other)
        {
            AddRange(other.PropertiesSet);
            foreach (Workspace w in other.ChildWorkspaces)
            {
                Add(w);
            }
        }

        /// <summary>
        /// Returns a deep copy made by serialization. The copy holds the layout by name only; the
        /// links to live groups are not serialized, so it is hydrated against whatever project it
        /// is set on.
        /// </summary>
        public Workspace Clone()
        {
            return DALLETRA.Serialization.SerializationUtil.Clone(this);
        }
        #endregion
    }
}
