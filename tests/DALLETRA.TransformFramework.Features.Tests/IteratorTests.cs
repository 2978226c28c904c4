using DALLETRA.TransformFramework.Features.Projects;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class IteratorTests
    {
        [Fact]
        public void ForNextLoop_CountsDownInSteps()
        {
            var project = new DataProject<int, int>("P");
            var loop = new ForNextLoop("Loop") { From = 10, Step = -3 };
            project.Add(loop);
            FromEntry(project, loop, "To");
            FromEntry(project, loop, "Start");
            ToExit(loop, "Index", project);

            Assert.Equal(new[] { 10, 7, 4, 1 }, Run(project, 0));
        }
    }
}
