/*
 * Fixes the operand slot count at two for every binary operator.
 */
using System;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    public abstract class BinaryOperator : Operator
    {
        protected BinaryOperator()
            : base(2)
        {
        }
    }
}
