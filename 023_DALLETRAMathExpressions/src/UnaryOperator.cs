/*
 * Fixes the operand slot count at one for every unary operator.
 */
using System;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    public abstract class UnaryOperator : Operator
    {
        protected UnaryOperator()
            : base(1)
        {
        }
    }
}
