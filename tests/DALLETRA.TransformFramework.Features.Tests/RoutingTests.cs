using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Routing;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class RoutingTests
    {
        [Fact]
        public void CyclicDataRouter_SendsEveryThirdValueToTheFirstOutput()
        {
            var project = new DataProject<int, int>("P");
            var router = new CyclicDataRouter<int>("Router") { VariableOutputCount = 3 };
            project.Add(router);
            FromEntry(project, router, "I");
            ToExit(router, "O1", project);

            // The values go to each output in turn. O1 gets the 1st, 4th and 7th values, and O2
            // and O3 are not wired.
            Assert.Equal(new[] { 1, 4, 7 }, Run(project, 1, 2, 3, 4, 5, 6, 7));
        }
    }
}
