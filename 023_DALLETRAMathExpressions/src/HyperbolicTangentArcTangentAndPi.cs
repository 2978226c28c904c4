/*
 * Holds three operand classes for math expressions: hyperbolic tangent and arc tangent turn their
 * first child operand (this[0]) into a LINQ expression-tree call to System.Math, and Pi is a
 * constant built from Math.PI.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using DALLETRA.Extensions;
using DALLETRA.Resources;

namespace DALLETRA.MathExpressions
{
    [Serializable]
    [Operand(typeof(TextResources), "Operand_HyperbolicTangent")]
    public sealed class HyperbolicTangent : TrigonometricFunction
    {
        public HyperbolicTangent() { }

        protected override string RepresentationStringFormat
        {
            get { return "tanh({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression fe = this[0].CreateExpression();
            // Math.Tanh has a single overload taking a double, so the name lookup is unambiguous;
            // the child expression must be of type double or Expression.Call throws.
            MethodInfo mi = typeof(Math).GetMethod("Tanh");
            return Expression.Call(mi, fe);
        }
    }

    [Serializable]
    [Operand(typeof(TextResources), "Operand_ArcTangent")]
    public sealed class ArcTangent : InverseTrigonometricFunction
    {
        public ArcTangent() { }

        protected override string RepresentationStringFormat
        {
            get { return "atan({0})"; }
        }

        public override Expression CreateExpression()
        {
            Expression fe = this[0].CreateExpression();
            // Math.Atan has a single overload taking a double, so the same double-typed child is
            // needed here.
            MethodInfo mi = typeof(Math).GetMethod("Atan");
            return Expression.Call(mi, fe);
        }
    }

    [Serializable]
    [Operand(typeof(TextResources), "Operand_Pi")]
    public sealed class Pi : Constant
    {
        public Pi()
            : base(Math.PI) { }

        public override string Representation
        {
            // Shows the symbol π as the display text.
            get { return "π"; }
        }
    }   
}
