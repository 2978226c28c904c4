/*
 * Defines the exp, ln and log₁₀ nodes. Each is a parenthesised unary operator that compiles its
 * single operand and passes it to the matching Math method, which is found by reflection.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Resources;

namespace DALLETRA.MathExpressions
{
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Exp")]
    public sealed class Exp : ParenthesisedUnaryOperator
    {
        /// <summary>
        /// The index has already been checked to be 0, so the one slot is named "power".
        /// </summary>
        protected override string GetPlaceholderNameInternal(int index)
        {
            return "power";
        }

        protected override string RepresentationStringFormat
        {
            get { return "exp({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression power = this[0].CreateExpression();
            // Math.Exp has a single overload, so looking it up by name alone finds it without
            // ambiguity.
            MethodInfo expMethod = typeof(Math).GetMethod("Exp");
            return Expression.Call(expMethod, power);
        }
    }
  
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Ln")]
    public sealed class Ln : ParenthesisedUnaryOperator
      {
        protected override string RepresentationStringFormat
        {
            get { return "ln({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // The type array is needed because Math.Log also has a two-argument overload. Here
            // ln(0) gives negative infinity and a negative input gives NaN.
            MethodInfo naturalLogMethod = typeof(Math).GetMethod("Log", new Type[]{typeof(double)});
            return Expression.Call(naturalLogMethod, operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Log10")]
    public sealed class Log10 : ParenthesisedUnaryOperator
    {
        protected override string RepresentationStringFormat
        {
            get { return "log₁₀({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression operand = this[0].CreateExpression();
            // Math.Log10 has a single overload, so no type array is needed.
            MethodInfo log10Method = typeof(Math).GetMethod("Log10");
            return Expression.Call(log10Method, operand);
        }
    }
}
