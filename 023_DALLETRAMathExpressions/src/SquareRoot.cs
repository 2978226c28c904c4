/*
 * Square root node: it is not parenthesised, so its operand appears in contained form, as in "√(a
 * + b)" or "√x".
 */
using System;

using DALLETRA.Common;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Resources;

namespace DALLETRA.MathExpressions {
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_SquareRoot")]
    public sealed class SquareRoot : UnaryOperator {
        protected override string RepresentationStringFormat {
            get { return "√{0}"; }
        }

        public override Expression CreateExpression() {
            Expression operand = this[0].CreateExpression();
            // Math.Sqrt has one overload and returns NaN for negative inputs.
            MethodInfo sqrtMethod = typeof(Math).GetMethod("Sqrt");
            return Expression.Call(sqrtMethod, operand);
        }
    }
}
