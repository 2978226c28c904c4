using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// Message payload of "FeatureNameChanged": the renamed feature, which already carries its new
    /// name, and the name it had before.
    /// </summary>
    public sealed class FeatureNameChangeInfo
    {
        public IFeature Feature { get; set; }

        public string OldName { get; set; }
    }
}
