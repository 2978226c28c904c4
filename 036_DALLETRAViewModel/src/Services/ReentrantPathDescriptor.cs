/*
 * Finds re-entrant paths in a feature group hierarchy and wraps them as view models. Each group
 * reports its own re-entrant chains and its child groups, and the search recurses depth first into
 * every child. IdentifyReentrantPaths passes an action into every view model. ReentrantPathsExist
 * runs the same walk with a null action and only checks whether anything was found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
    [ExportService(ServiceType.Both, typeof(IReentrantPathDescriptor))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ReentrantPathDescriptor : IReentrantPathDescriptor
    {
        [ImportingConstructor]
        public ReentrantPathDescriptor()
        {
        }

        public GroupFeatureChainViewModel[] IdentifyReentrantPaths
        (
            IFeatureGroup group,
            Action<Object[]> action
        )
        {
            return (this.CreateGroupFeatureChains(group, action));
        }

        public Boolean ReentrantPathsExist(IFeatureGroup group)
        {
            GroupFeatureChainViewModel[] viewModels =
                this.CreateGroupFeatureChains (group, null);

            return (viewModels.Length > 0);
        }

        private GroupFeatureChainViewModel[] CreateGroupFeatureChains
        (
            IFeatureGroup group,
            Action<Object[]> action
        )
        {
            // A null group gives an empty array, so ReentrantPathsExist returns false for null.
            if (group == null)
            {
                return (new GroupFeatureChainViewModel[0]);
            }

            Boolean reentrant;
            IFeatureGroup[] children;

            FeatureChain[] chains = group.GetReentrantPaths(out reentrant, out children);

            List<GroupFeatureChainViewModel> viewModels =
                new List<GroupFeatureChainViewModel>(chains.Length);

            // A group that reports itself as re-entrant but returns no chains still gets one view
            // model for the group itself. When chains exist, one view model is made per chain
            // instead.
            if (chains.Length == 0 && reentrant == true)
            {
                viewModels.Add(new GroupFeatureChainViewModel(action, group));
            }
            else
            {
                foreach (FeatureChain chain in chains)
                {
                    viewModels.Add(new GroupFeatureChainViewModel(action, group, chain));
                }
            }

            // A group's own entries come before those of its children, and the children follow in
            // the order the group returned them.
            foreach (IFeatureGroup child in children)
            {
                viewModels.AddRange (this.CreateGroupFeatureChains(child, action));
            }

            return (viewModels.ToArray());
        }
    }
}
