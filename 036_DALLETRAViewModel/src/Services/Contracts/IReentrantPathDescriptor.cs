/*
 * Works on reentrant paths in a feature group: IdentifyReentrantPaths returns them as chain view
 * models and also takes an action over object arrays, while ReentrantPathsExist returns only a
 * bool.
 */
using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IReentrantPathDescriptor
    {
        GroupFeatureChainViewModel[] IdentifyReentrantPaths(IFeatureGroup group, Action<object[]> action);
        bool ReentrantPathsExist(IFeatureGroup group);
    }
}
