/*
 * Passes a value when CompareTo puts it at or below the single threshold, e.g. threshold 10 passes
 * 9 and 10 but not 11.
 */
using System;

namespace DALLETRA.Lookup
{
    [Serializable]
    public sealed class LessThanOrEqualOperator<T> : SingleThresholdOperator<T>
        where T : IComparable<T>
    {
        public LessThanOrEqualOperator(T threshold)
            :
            base(threshold)
        { }

        public override bool Test(T value)
        {
            return (value.CompareTo(this.Threshold) <= 0);
        }
    }
}
