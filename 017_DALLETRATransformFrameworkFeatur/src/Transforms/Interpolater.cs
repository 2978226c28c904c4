using System;

namespace DALLETRA.TransformFramework.Features.Transforms
{
    /// <summary>
    /// Serializable so that a stored curve state is kept when the node is serialised.
    /// </summary>
    [Serializable]
    public enum CurveState
    {
        /// <summary>
        /// No value has been set.
        /// </summary>
        NotSet,

        /// <summary>
        /// The curve has been fitted and can be evaluated.
        /// </summary>
        Ok,

        /// <summary>
        /// There are not enough values on the X or Y axis.
        /// </summary>
        TooFewPoints,

        /// <summary>
        /// The direction cannot be determined, and so outputs cannot be determined.
        /// </summary>
        YToXMappingDisabled,

        /// <summary>
        /// There were more values for a single Y value than there were for X values.
        /// </summary>
        MultipleYValuesForSingleX
    }

    public interface IInterpolater
    {
        /// <summary>
        /// The knot X and Y arrays are paired by index. Fit must be called before Evaluate.
        /// </summary>
        void Fit(double[] knotXs, double[] knotYs);
        double Evaluate(double toFitX);
        double[] Evaluate(double[] toFitXs);
    }
}
