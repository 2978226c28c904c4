/*
 * Replaces one feature with another, returning a bool result.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFeatureReplacer
    {
        bool ReplaceFeature(IFeature oldFeature, IFeature newFeature);
    }
}
