using System.Collections.Generic;
using DALLETRA.MathExpressions;
using DALLETRA.TransformFramework.Features.Math;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.Units.Lengths;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class MathTests
    {
        [Fact]
        public void AverageAndStandardDeviation_OfOneList()
        {
            var project = new DataProject<double[], double>("P");
            var average = new Average("Average");
            // Sample = false divides by n. The squared deviations from 5 are 9+1+1+1+0+0+4+16 =
            // 32, so 32 / 8 = 4, whose root is 2.
            var deviation = new StandardDeviation("SD") { Sample = false };
            project.Add(average);
            project.Add(deviation);
            FromEntry(project, average, "Values");
            FromEntry(project, deviation, "Values");
            ToExit(average, "Result", project);
            ToExit(deviation, "Result", project);

            List<double> outputs = Run(project, new double[] { 2, 4, 4, 4, 5, 5, 7, 9 });

            // The average, 40 / 8 = 5, is expected ahead of the deviation.
            Assert.Equal(new[] { 5.0, 2.0 }, outputs);
        }

        [Fact]
        public void Formula_TakesItsParametersThroughPlugs()
        {
            // x * y + 1, with both parameters fed from the entry before Calculate is signalled.
            var scope = new ParameterScope();
            var project = new DataProject<double, double>("P");
            var formula = new Formula("F")
            {
                Calculation = new Add { [0] = new Multiply { [0] = scope.Create("x"), [1] = scope.Create("y") }, [1] = new Literal(1) }
            };
            project.Add(formula);
            FromEntry(project, formula, "x");
            FromEntry(project, formula, "y");
            // Calculate is wired after x and y, so both parameters hold the entered value before
            // the result is computed.
            FromEntry(project, formula, "Calculate");
            ToExit(formula, "Result", project);

            // 3 gives 3 * 3 + 1 = 10, and 4 gives 4 * 4 + 1 = 17.
            Assert.Equal(new[] { 10.0, 17.0 }, Run(project, 3.0, 4.0));
        }

        [Fact]
        public void UnitsAverage_OfKilometres_AndOfMixedLengths()
        {
            var km = new DataProject<Kilometre[], Kilometre>("K");
            var kmAverage = new UnitsAverage<Kilometre, Metre>("Average");
            km.Add(kmAverage);
            FromEntry(km, kmAverage, "Values");
            ToExit(kmAverage, "Result", km);

            Kilometre average = Assert.Single(Run(km, new[] { new Kilometre(1), new Kilometre(2) }));
            // (1 + 2) / 2 = 1.5 km. The value is compared to 9 decimal places to allow for
            // rounding through Metre.
            Assert.Equal(1.5, average.Value, 9);

            // An abstract element type still gives its base unit.
            var lengths = new DataProject<Length[], Length>("L");
            var lengthAverage = new UnitsAverage<Length, Metre>("Average");
            lengths.Add(lengthAverage);
            FromEntry(lengths, lengthAverage, "Values");
            ToExit(lengthAverage, "Result", lengths);

            Length mean = Assert.Single(Run(lengths, new Length[] { new Metre(1), new Metre(3) }));
            // Length is abstract, so the result comes back as Metre: (1 + 3) / 2 = 2.
            Assert.IsType<Metre>(mean);
            Assert.Equal(2.0, mean.Value, 9);
        }

        [Fact]
        public void UnitsAdder_AddsMetresToConfiguredKilometres()
        {
            var project = new DataProject<Length, Length>("P");
            // A is fixed on the feature, so only B and Calculate come from the entry.
            var adder = new UnitsAdder<Length, Metre>("Add") { A = new Kilometre(1) };
            project.Add(adder);
            FromEntry(project, adder, "B");
            FromEntry(project, adder, "Calculate");
            ToExit(adder, "Result", project);

            Length sum = Assert.Single(Run<Length, Length>(project, new Metre(500)));

            // The sum keeps A's unit: 1 km + 500 m = 1.5 km.
            Assert.IsType<Kilometre>(sum);
            Assert.Equal(1.5, sum.Value, 9);
        }
    }
}
