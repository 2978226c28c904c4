/*
 * Absolute value node: it shows its operand between vertical bars and compiles to a call of
 * Math.Abs.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Resources;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_AbsoluteValue")]
    public sealed class AbsoluteValue : ParenthesisedUnaryOperator
    {
        protected override string RepresentationStringFormat
        {
            get { return "|{0}|"; }
        }

        /// <summary>
        /// The type array picks Math.Abs(double) out of Math's overloads; the operand slot must be
        /// filled, because this[0] is used directly.
        /// </summary>
        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            MethodInfo absValueMethod = typeof(Math).GetMethod("Abs", new Type[]{typeof(double)});
            return Expression.Call(absValueMethod, operand);
        }
    }
}
