using DALLETRA.Filters;
using DALLETRA.TransformFramework.Features.Conditionals;
using DALLETRA.TransformFramework.Features.Projects;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class ConditionalTests
    {
        [Fact]
        public void Test_RoutesValuesPassingTheFilterToTrue()
        {
            var project = new DataProject<int, int>("P");
            var test = new Test<int>("Test", new GreaterThan<int>(10));
            project.Add(test);
            FromEntry(project, test, "In");
            ToExit(test, "True", project);

            // 10 is not greater than 10, so only 15 and 20 leave through True. False is not wired,
            // so the other values reach no exit.
            Assert.Equal(new[] { 15, 20 }, Run(project, 5, 15, 10, 20));
        }
    }
}
