/*
 * Factorial node: it shows its operand followed by "!" and compiles to a call of its own static
 * GetFactorial. That method rounds the input to an integer and multiplies down to 2.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;

using DALLETRA.Resources;

namespace DALLETRA.MathExpressions {
    [Serializable()]
    [OperandAttribute(typeof(TextResources), "Operand_Factorial")]
    public sealed class Factorial : UnaryOperator {
        protected override string RepresentationStringFormat {
            get { return "{0}!"; }
        }

        public override Expression CreateExpression() {
            Expression operand = this[0].CreateExpression();
            // The method is found by name through reflection, so GetFactorial must stay public and
            // static.
            MethodInfo factorialMethod = typeof(Factorial).GetMethod("GetFactorial");
            return Expression.Call(factorialMethod, operand);
        }
        public static double GetFactorial(double value) {
            // Midpoints round away from zero: 2.5 becomes 3 (result 6), -0.4 becomes 0 (result 1),
            // and -0.5 becomes -1 and throws. Values outside the int range make Convert.ToInt32
            // throw OverflowException.
            int intValue = Convert.ToInt32(Math.Round(value, 0, MidpointRounding.AwayFromZero));
            if (intValue < 0) {
                string message = String.Format(TextResources.ErrMsg_InvalidFactorialInputValue, value);
                throw new InvalidOperationException(message);
            }
            double result = 1;
            // Counts down from n to 2, so 4 gives 4×3×2 = 24, while 0 and 1 skip the loop and
            // return 1. Above 170 the double product overflows to infinity.
            for (int loopCount = intValue; loopCount > 1; loopCount--) {
                result = result * loopCount;
            }
            return result;
        }
    }
}
