/*
 * Builds paste data from selected features by cloning them before they are handed to the workspace
 * merge base. Top-level features are cloned whole. Nested ones are grouped by their top-level
 * ancestor, that ancestor is cloned once, and each nested feature is found in the clone by
 * hierarchical name and detached from its cloned parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Workspace;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Serializable ClipboardData containing information on a paste of features.
    /// </summary>
    [Serializable]
    public sealed class FeaturePasteInfo : WorkspaceMergeInfo
    {
        public FeaturePasteInfo(IFeature[] features, Connection[] connections, Workspace.Workspace workspace)
            : base(GetClonedFeatures(features), connections, workspace)
        {
        }

        private static IFeature[] GetClonedFeatures(IFeature[] features)
        {
            var clonedFeatures = new List<IFeature>();
            var clonedRoots = features.Where(f => f.Parent == null);
            foreach (var feature in clonedRoots)
            {
                IFeature clone = feature.Clone();
                clonedFeatures.Add(clone);
            }

            // This holds every selected feature that has a parent. For example, selecting A
            // (top-level) plus B and C inside group G leaves B and C here, and GetRoots keys both
            // to G.
            IFeature[] nonRootComponents = features.Except(clonedRoots).ToArray();
            var roots = GetRoots(nonRootComponents);
            foreach (var pair in roots)
            {
                // Each ancestor is cloned once and shared by all its selected components, rather
                // than cloning the whole tree once per component.
                IFeatureGroup clonedRoot = pair.Key.Clone();
                foreach (var component in pair.Value)
                {
                    string[] componentHierarchicalName = component.GetHierarchicalName().ToArray();
                    IFeature clonedComponent = clonedRoot.Find<IFeature>(componentHierarchicalName);

                    //we only need to remove fefatures from their parent features
                    //because they wont have a parent workspace
                    clonedComponent.Parent.Remove(clonedComponent);
                    clonedFeatures.Add(clonedComponent);
                }
            }

            return clonedFeatures.ToArray();
        }

        private static Dictionary<IFeatureGroup, List<IFeature>> GetRoots(IFeature[] features)
        {
            var result = new Dictionary<IFeatureGroup, List<IFeature>>();
            foreach (var feature in features)
            {
                var key = GetRoot(feature);
                List<IFeature> value;
                if (!result.TryGetValue(key, out value))
                {
                    value = new List<IFeature>();
                    result[key] = value;
                }
                value.Add(feature);
            }
            return result;
        }

        /// <summary>
        /// Walks the Parent links upward and returns the last parent seen, which is the top-level
        /// ancestor. For a feature with no parent the result is null.
        /// </summary>
        private static IFeatureGroup GetRoot(IFeature feature)
        {
            IFeatureGroup currentParent = null;
            while (feature.Parent != null)
            {
                currentParent = feature.Parent;
                feature = currentParent;
            }
            return currentParent;
        }
    }
}
