/*
 * Power node: it shows "{0}^{1}", in brackets when nested, and compiles to Expression.Power, which
 * for doubles evaluates like Math.Pow.
 */
using System;
using System.Linq.Expressions;

using DALLETRA.Resources;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_RaiseToPower")]
    public sealed class RaiseToPower : ParenthesisedBinaryOperator
    {
        protected override string GetPlaceholderNameInternal(int index)
        {
            // Only the exponent gets a custom name; index 0 falls back to the default "operand0".
            if (index == 1) {
                return "power";
            }
            return base.GetPlaceholderNameInternal(index);
        }

        protected override string RepresentationStringFormat
        {
            get { return "{0}^{1}"; }
        }

        public override Expression CreateExpression()
        {
            Expression @base = this[0].CreateExpression();
            Expression power = this[1].CreateExpression();
            return Expression.Power(@base, power);
        }
    }
}
