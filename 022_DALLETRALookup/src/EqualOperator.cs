/*
 * Passes a value when its CompareTo against the single threshold returns zero, so equality follows
 * T's ordering, not Equals.
 */
using System;

namespace DALLETRA.Lookup
{
    [Serializable]
    public sealed class EqualOperator<T> : SingleThresholdOperator<T>
        where T : IComparable<T>
    {
        public EqualOperator(T threshold)
            :
            base(threshold)
        { }

        public override bool Test(T value)
        {
            return value.CompareTo(this.Threshold) == 0;
        }
    }
}
