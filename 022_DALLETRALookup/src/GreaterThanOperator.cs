using System;
using System.Linq;

namespace DALLETRA.Lookup
{
    /// <summary>
    /// Defines an operator which tests that an input value is greater than a defined threshold.
    /// </summary>
    [Serializable]
    public sealed class GreaterThanOperator<T> : SingleThresholdOperator<T> where T : IComparable<T>
    {
        public GreaterThanOperator(T threshold)
            : base(threshold)
        {

        }

        /// <summary>
        /// True only when value is strictly above the threshold; a value equal to it fails.
        /// </summary>
        public override bool Test(T value)
        {
            return value.CompareTo(Threshold) > 0;
        }
    }
}
