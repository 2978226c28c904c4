using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// A determinant for determining whether a feature is enabled.
    /// </summary>
    [Serializable]
    public class FeatureEnabledDeterminant : DeterminantBase<IFeature>
    {
        /// <summary>
        /// Instantiates a new <see cref="FeatureEnabledDeterminant"/>.
        /// </summary>
        /// <param name="feature">The feature to test for enabled status.</param>
        public FeatureEnabledDeterminant(IFeature feature)
        {
            // A null feature is accepted and always evaluates to false.
            Target = feature;
        }

        /// <summary>
        /// Gets the determinant result from the evaluation.
        /// </summary>
        /// <returns>Returns a value that represents the evaluation result.</returns>
        protected override bool Evaluate()
        {
            // Target is read once, so the null test and the Enabled read use the same instance.
            var feature = Target;
            return (feature != null && feature.Enabled);
        }
    }
}
