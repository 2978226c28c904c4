/*
 * Groups the circular and hyperbolic functions. A shared base names the single slot "angle" for
 * all five, and each subclass supplies its display format and compiles its operand into a call to
 * the Math method of the same name, found by reflection.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Resources;
using DALLETRA.Extensions;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    public abstract class TrigonometricFunction : ParenthesisedUnaryOperator
    {
        protected override string GetPlaceholderNameInternal(int index)
        {
            return "angle";
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Cosine")]
    public sealed class Cosine : TrigonometricFunction
    {
        protected override string RepresentationStringFormat
        {
            get { return "cos({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // Math.Cos takes radians, so a value in degrees needs a DegreesToRadians node first,
            // as in cos(rad(x)).
            MethodInfo cosMethod = typeof(Math).GetMethod("Cos");
            return Expression.Call(cosMethod, operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_HyperbolicCosine")]
    public sealed class HyperbolicCosine : TrigonometricFunction
    {
        protected override string RepresentationStringFormat
        {
            get { return "cosh({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // Math.Cosh has a single overload, so looking it up by name is enough; large arguments
            // overflow to infinity.
            MethodInfo coshMethod = typeof(Math).GetMethod("Cosh");
            return Expression.Call(coshMethod, operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Sine")]
    public sealed class Sine : TrigonometricFunction
    {
        protected override string RepresentationStringFormat
        {
            get { return "sin({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // Math.Sin takes its argument in radians and has one overload, so the lookup by name
            // alone finds it.
            MethodInfo sinMethod = typeof(Math).GetMethod("Sin");
            return Expression.Call(sinMethod, operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_HyperbolicSine")]
    public sealed class HyperbolicSine : TrigonometricFunction
    {
        protected override string RepresentationStringFormat
        {
            get { return "sinh({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // Looking it up by name alone works because Math.Sinh has one overload.
            MethodInfo sinhMethod = typeof(Math).GetMethod("Sinh");
            return Expression.Call(sinhMethod, operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Tangent")]
    public sealed class Tangent : TrigonometricFunction
    {
        protected override string RepresentationStringFormat
        {
            get { return "tan({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // Math.Tan takes radians. Near odd multiples of π/2 it returns very large values
            // rather than infinity, because π/2 cannot be held exactly in a double.
            MethodInfo tanMethod = typeof(Math).GetMethod("Tan");
            return Expression.Call(tanMethod, operand);
        }
    }
}
