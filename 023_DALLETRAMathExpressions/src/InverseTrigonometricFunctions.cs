/*
 * Groups arccosine and arcsine. A shared base names the single slot "trig ratio", and each
 * subclass supplies its display format and compiles its operand into a call to Math.Acos or
 * Math.Asin.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Resources;


namespace DALLETRA.MathExpressions
{
    [Serializable()]
    public abstract class InverseTrigonometricFunction : ParenthesisedUnaryOperator
    {
        protected override string GetPlaceholderNameInternal(int index)
        {
            return "trig ratio";
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_ArcCosine")]
    public sealed class ArcCosine : InverseTrigonometricFunction
    {
        protected override string RepresentationStringFormat
        {
            get { return "acos({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // Math.Acos returns radians in [0, π], and inputs outside [-1, 1] give NaN rather than
            // an exception.
            MethodInfo acosMethod = typeof(Math).GetMethod("Acos");
            return Expression.Call(acosMethod, operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_ArcSine")]
    public sealed class ArcSine : InverseTrigonometricFunction
    {
        protected override string RepresentationStringFormat
        {
            get { return "asin({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // Math.Asin returns radians in [-π/2, π/2], and inputs outside [-1, 1] give NaN.
            MethodInfo asinMethod = typeof(Math).GetMethod("Asin");
            return Expression.Call(asinMethod, operand);
        }
    }
}
