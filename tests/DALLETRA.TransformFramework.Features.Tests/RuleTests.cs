using System.Linq;
using DALLETRA.TransformFramework.Features.Collections;
using DALLETRA.TransformFramework.Features.Math;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Routing;
using DALLETRA.TransformFramework.Server;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    /// <summary>The engine rules the features rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void StringSocketFeedsAnIntPlug_AndAFailedConversionGoesToTheErrorSocket()
        {
            var project = new DataProject<string, object>("P");
            var repeater = new DataRepeater<string>("Repeat") { IncludeErrorSocket = true };
            var loop = new ForNextLoop("Loop") { From = 1 };
            project.Add(repeater);
            project.Add(loop);
            FromEntry(project, repeater, "In");
            // Out feeds To before Start, so the string "2" is converted to the int bound before
            // the loop runs.
            Join(repeater, "Out", loop, "To");
            Join(repeater, "Out", loop, "Start");
            ToExit(loop, "Index", project);
            ToExit(repeater, "Error", project);

            using (var session = new Session<string, object>(Load(project)))
            {
                session.Send("2");
                // A loop from 1 to 2 sends the ints 1 and 2, not strings.
                Assert.Equal(new object[] { 1, 2 }, session.Outputs.ToArray());

                // "two" cannot become an int. Send throws, but the error object has already been
                // sent to the exit.
                Assert.Throws<TransformException>(() => session.Send("two"));
                Assert.IsAssignableFrom<IError>(session.Outputs.Last());
            }
        }

        [Fact]
        public void EmptyList_IsEmptyForMinButAnErrorForAverage()
        {
            var project = new DataProject<double[], object>("P");
            var min = new EnumerableMin<double>("Min");
            var average = new Average("Average") { IncludeErrorSocket = true };
            var counter = new Counters.Counter("Empties");
            project.Add(min);
            project.Add(average);
            project.Add(counter);
            FromEntry(project, min, "In");
            FromEntry(project, average, "Values");
            // Min signals Empty for an empty list instead of failing, and the counter turns that
            // into a visible 1.
            Join(min, "Empty", counter, "Increment");
            ToExit(counter, "Count", project);
            ToExit(min, "Out", project);
            ToExit(average, "Error", project);

            using (var session = new Session<double[], object>(Load(project)))
            {
                // An average of no values is an error, so Send throws; the outputs sent before the
                // throw are still recorded.
                Assert.Throws<TransformException>(() => session.Send(new double[0]));

                // The Empty count arrives first, followed by Average's error.
                Assert.Equal(1, session.Outputs[0]);
                Assert.IsAssignableFrom<IError>(session.Outputs[1]);
            }
        }
    }
}
