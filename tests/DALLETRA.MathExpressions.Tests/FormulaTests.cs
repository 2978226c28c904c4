using System;
using DALLETRA.MathExpressions;
using Xunit;

namespace DALLETRA.MathExpressions.Tests
{
    public class FormulaTests
    {
        [Fact]
        public void FormulaTreeCompilesAndEvaluatesWithParameters()
        {
            // (x + y) * x - 2, with x shared by both uses through the scope
            var scope = new ParameterScope();
            var sum = new Add { [0] = scope.Create("x"), [1] = scope.Create("y") };
            // "X" resolves to the same parameter as "x", which is why ParameterCount is 2.
            var product = new Multiply { [0] = sum, [1] = scope.Create("X") };
            var formula = new Subtract { [0] = product, [1] = new Literal(2) };

            Func<double, double, double> f = formula.CompileForTwoParams();

            Assert.Equal(2, formula.ParameterCount);
            // Names are listed in order of first creation, as first spelled.
            Assert.Equal(new[] { "x", "y" }, formula.GetParameterNames());
            // (3 + 4) * 3 - 2 = 19.
            Assert.Equal((3 + 4) * 3 - 2, f(3, 4));
            // DynamicInvoke needs boxed doubles; boxed ints would not convert to double
            // parameters.
            Assert.Equal(19.0, formula.CompileForMultipleParams().DynamicInvoke(3.0, 4.0));
        }

        [Fact]
        public void AngleConversionsCompile()
        {
            var degrees = new RadiansToDegrees { [0] = new Pi() };
            var radians = new DegreesToRadians { [0] = new Literal(90) };

            // Compared to 9 decimal places.
            Assert.Equal(180.0, degrees.CompileForZeroParams()(), 9);
            Assert.Equal(Math.PI / 2, radians.CompileForZeroParams()(), 9);
        }

        [Fact]
        public void IncompleteFormulaAndBadParameterNamesAreRejected()
        {
            var scope = new ParameterScope();

            // The Add has only its first operand set, so it cannot compile.
            Assert.Throws<InvalidOperationException>(() => new Add { [0] = new Literal(1) }.CompileForZeroParams());
            // A name that starts with a digit is rejected.
            Assert.Throws<ArgumentException>(() => scope.Create("1x"));
            // Spaces are dropped from names, so "a b" and "ab" are one parameter.
            Assert.Same(scope.Create("a b"), scope.Create("ab"));
        }
    }
}
