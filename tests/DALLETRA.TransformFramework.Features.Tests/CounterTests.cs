using DALLETRA.TransformFramework.Features.Counters;
using DALLETRA.TransformFramework.Features.Projects;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class CounterTests
    {
        [Fact]
        public void Counter_CountsSignalsUpToItsMaximum()
        {
            var project = new DataProject<string, int>("P");
            var counter = new Counter("Counter") { MaxValue = 3 };
            project.Add(counter);
            FromEntry(project, counter, "Increment");
            ToExit(counter, "Count", project);

            // Five signals arrive but MaxValue is 3. The count stops at 3, and signals past the
            // maximum send nothing.
            Assert.Equal(new[] { 1, 2, 3 }, Run(project, "a", "b", "c", "d", "e"));
        }
    }
}
