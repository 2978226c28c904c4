/*
 * Carries a feature together with a boolean value for it.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference
{
    internal struct FeatureSettingChangedInfo
    {
        public IFeature Feature;
        public bool Value;
    }
}
