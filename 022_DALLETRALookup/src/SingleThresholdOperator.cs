/*
 * Base for operators that compare an input against one threshold, fixed at construction and
 * checked with ArgumentValidator before it is stored.
 */
using System;
using DALLETRA.Common;

namespace DALLETRA.Lookup {

    [Serializable]
    public abstract class SingleThresholdOperator<T> : Operator<T> where T : IComparable<T> {

        protected SingleThresholdOperator(T threshold) {
            ArgumentValidator.CheckForNullReference(threshold, "threshold");

            Threshold = threshold;
        }

        public T Threshold { get; private set; }

    }

}
