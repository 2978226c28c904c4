/*
 * Minimum node: it is not parenthesised, so nested operands appear in their contained form inside
 * "min(...)". It compiles to a call of Math.Min on both operands.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Resources;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Minimum")]
    public sealed class Minimum : BinaryOperator
    {
        protected override string RepresentationStringFormat
        {
            get { return "min({0},{1})"; }
        }

        public override Expression CreateExpression()
        {
            Expression firstArgument = this[0].CreateExpression();
            Expression secondArgument = this[1].CreateExpression();
            Type doubleType = typeof(double);
            // Math.Min has overloads for many numeric types, and the array of two doubles selects
            // the double version.
            MethodInfo minMethod = typeof(Math).GetMethod("Min", new Type[]{doubleType, doubleType});
            return Expression.Call(minMethod, firstArgument, secondArgument);
        }
    }
}
