/*
 * Reads the selected features or feature, replaces one feature, groups or remote-groups an array,
 * ungroups groups, disconnects one or many, and trims configurable groups.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFeatureService
    {
        IFeature[] SelectedFeatures { get; }
        IFeature SelectedFeature { get; }

        void ReplaceFeature(IFeature featureToReplace);
        void CreateGroup(IFeature[] features);
        void CreateRemoteGroup(IFeature[] features);
        void Ungroup(IFeatureGroup[] groups);
        void Disconnect(IFeature feature);
        void Disconnect(IFeature[] features);
        void Trim(IConfigurableFeatureGroup[] groups);
    }
}
