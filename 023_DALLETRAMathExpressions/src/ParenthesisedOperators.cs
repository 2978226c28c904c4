/*
 * Defines the bracketing bases and the angle conversion nodes. ParenthesisedUnaryOperator shows
 * its operand plainly because its own format already has parentheses, as in "sin(a + b)".
 * ParenthesisedBinaryOperator wraps its whole format in parentheses when nested. RadiansToDegrees
 * and DegreesToRadians compile to calls of DoubleExtensions.ToDegrees and ToRadians, found by
 * name.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Extensions;

using DALLETRA.Resources;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    public abstract class ParenthesisedUnaryOperator : UnaryOperator
    {
        public override string Representation
        {
            // Uses the operand's plain form, unlike Operator.Representation, which avoids doubled
            // brackets such as "sin((a + b))".
            get { return string.Format(RepresentationStringFormat, GetOperandRepresentations(false)); }
        }

        public override string ContainedRepresentation
        {
            get { return string.Format(ContainedRepresentationStringFormat, GetOperandRepresentations(false)); }
        }
    }

    [Serializable()]
    public abstract class ParenthesisedBinaryOperator : BinaryOperator
    {
        protected override string ContainedRepresentationStringFormat
        {
            // For example, Add's "{0} + {1}" becomes "({0} + {1})" when the Add is an operand of
            // another operator.
            get { return string.Format("({0})", RepresentationStringFormat); }
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_RadiansToDegrees")]
    public sealed class RadiansToDegrees : ParenthesisedUnaryOperator
    {
        protected override string GetPlaceholderNameInternal(int index)
        {
            return "radians";
        }

        protected override string RepresentationStringFormat
        {
            get { return "deg({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // The lookup is by name alone with no instance, so ToDegrees must stay a single public
            // static method.
            MethodInfo toDegreesMethod = typeof(DALLETRA.Extensions.DoubleExtensions).GetMethod("ToDegrees");
            return Expression.Call(toDegreesMethod, operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_DegreesToRadians")]
    public sealed class DegreesToRadians : ParenthesisedUnaryOperator
    {
        protected override string GetPlaceholderNameInternal(int index)
        {
            return "degrees";
        }

        protected override string RepresentationStringFormat
        {
            get { return "rad({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            MethodInfo toRadiansMethod = typeof(DALLETRA.Extensions.DoubleExtensions).GetMethod("ToRadians");
            return Expression.Call(toRadiansMethod, operand);
        }
    }
}
