/*
 * Passes a value when CompareTo puts it below the single threshold, e.g. threshold 10 passes 9 but
 * not 10.
 */
using System;

namespace DALLETRA.Lookup
{
    [Serializable]
    public sealed class LessThanOperator<T> : SingleThresholdOperator<T>
        where T : IComparable<T>
    {
        public LessThanOperator(T threshold)
            :
            base(threshold)
        { }

        public override bool Test(T value)
        {
            return value.CompareTo(this.Threshold) < 0;
        }
    }
}
