/*
 * Combines a lower and an upper single-threshold operator into one test that passes only when both
 * pass. The four public constructors pair a GreaterThan or GreaterThanOrEqual operator with a
 * LessThan or LessThanOrEqual operator, while the internal one accepts any pair.
 */
using System;
using DALLETRA.Serialization;

namespace DALLETRA.Lookup {
    
    [Serializable]
    public sealed class RangeOperator<T> : Operator<T> where T : IComparable<T> {

        public RangeOperator(GreaterThanOperator<T> op1, LessThanOperator<T> op2) {
            Op1 = op1;
            Op2 = op2;
        }

        public RangeOperator(GreaterThanOperator<T> op1, LessThanOrEqualOperator<T> op2) {
            Op1 = op1;
            Op2 = op2;
        }

        public RangeOperator(GreaterThanOrEqualOperator<T> op1, LessThanOperator<T> op2) {
            Op1 = op1;
            Op2 = op2;
        }

        public RangeOperator(GreaterThanOrEqualOperator<T> op1, LessThanOrEqualOperator<T> op2) {
            Op1 = op1;
            Op2 = op2;
        }
        
        internal RangeOperator(SingleThresholdOperator<T> op1, SingleThresholdOperator<T> op2) {
            Op1 = op1;
            Op2 = op2;
        }

        [StateSignature(true)]
        internal SingleThresholdOperator<T> Op1 { get; private set; }

        [StateSignature(true)]
        internal SingleThresholdOperator<T> Op2 { get; private set; }

        public override bool Test(T value) {
            // The upper bound is checked first and && short-circuits; for >= 10 and < 20, 10 and
            // 19 pass, 20 fails at Op2 and 9 fails at Op1.
            return Op2.Test(value) && Op1.Test(value);
        }
    }

}
