/*
 * Passes a value whose CompareTo against the base class's threshold is zero or positive; for a
 * threshold of 5, both 5 and 7 pass and 4 fails.
 */
using System;

namespace DALLETRA.Lookup {

    [Serializable]
    public sealed class GreaterThanOrEqualOperator<T> : SingleThresholdOperator<T> where T : IComparable<T> {

        public GreaterThanOrEqualOperator(T threshold) : base(threshold) {
        }

        public override bool Test(T value) {
            return value.CompareTo(Threshold) >= 0;
        }
    }

}
