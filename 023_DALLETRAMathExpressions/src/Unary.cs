/*
 * Defines the rounding and sign nodes. Ceiling, Floor and Round are parenthesised, so their
 * operand shows plainly inside the function name. Negate puts a minus before the operand's
 * contained form, as in "-(a + b)". Each compiles its operand into a Math call or a negation node.
 */
using System;

using DALLETRA.Extensions;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Resources;

namespace DALLETRA.MathExpressions {
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Ceiling")]
    public class Ceiling : ParenthesisedUnaryOperator {
        protected override string RepresentationStringFormat {
            get { return "ceiling({0})"; }
        }

        public override Expression CreateExpression() {
            Expression operand = this[0].CreateExpression();
            // Math.Ceiling also has a decimal overload, so the type array selects the double one;
            // ceiling(-1.5) is -1.
            MethodInfo ceilingMethod = typeof(Math).GetMethod("Ceiling", new Type[]{typeof(double)});
            return Expression.Call(ceilingMethod, operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Floor")]
    public class Floor : ParenthesisedUnaryOperator {
        protected override string RepresentationStringFormat {
            get { return "floor({0})"; }
        }

        public override Expression CreateExpression() {
            Expression operand = this[0].CreateExpression();
            // The type array picks the double overload over the decimal one; floor(-1.5) is -2.
            MethodInfo floorMethod = typeof(Math).GetMethod("Floor", new Type[]{typeof(double)});
            return Expression.Call(floorMethod, operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Negate")]
    public sealed class Negate : UnaryOperator {
        protected override string RepresentationStringFormat {
            get { return "-{0}"; }
        }

        public override Expression CreateExpression() {
            Expression operand = this[0].CreateExpression();
            return Expression.Negate(operand);
        }
    }

    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Round")]
    public sealed class Round : ParenthesisedUnaryOperator {
        protected override string RepresentationStringFormat {
            get { return "round({0})"; }
        }

        public override Expression CreateExpression() {
            Expression operand = this[0].CreateExpression();
            // Passed as a constant argument so that halves round away from zero: 2.5 gives 3 and
            // -2.5 gives -3, where Math's default rounding to even would give 2 and -2.
            Expression midpointRounding = Expression.Constant(MidpointRounding.AwayFromZero);
            // The type array chooses Round(double, MidpointRounding) from Math's many Round
            // overloads.
            MethodInfo roundMethod = typeof(Math).GetMethod("Round", new Type[]{typeof(double), typeof(MidpointRounding)});
            return Expression.Call(roundMethod, operand, midpointRounding);
        }
    }
}
