using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference
{
    /// <summary>
    /// This structure is used to descibe a (direct) parent child relationship between two feature groups.
    /// </summary>
    public struct FeatureGroupPair
    {
        /// <summary>
        /// Gets or sets the parent.
        /// </summary>
        /// <value>
        /// The parent.
        /// </value>
        public IFeatureGroup Parent { get; set; }
        /// <summary>
        /// Gets or sets the child.
        /// </summary>
        /// <value>
        /// The child.
        /// </value>
        public IFeatureGroup Child { get; set; }
    }
}
