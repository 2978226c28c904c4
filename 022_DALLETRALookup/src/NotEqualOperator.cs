/*
 * Passes a value when CompareTo against the threshold is non-zero; for a threshold of 3, 3 fails
 * while 2 and 4 pass.
 */
using System;

namespace DALLETRA.Lookup {

    [Serializable]
    public sealed class NotEqualOperator<T> : SingleThresholdOperator<T> where T : IComparable<T> {

        public NotEqualOperator(T threshold) : base(threshold) {
        }


        public override bool Test(T value) {
            return value.CompareTo(Threshold) != 0;
        }
    }

}
