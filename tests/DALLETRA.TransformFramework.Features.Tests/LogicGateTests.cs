using DALLETRA.TransformFramework.Features.LogicGates;
using DALLETRA.TransformFramework.Features.Projects;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class LogicGateTests
    {
        [Fact]
        public void Xor_OfOneSignalOnBothInputs_GoesTrueThenFalse()
        {
            var project = new DataProject<bool, bool>("P");
            var xor = new Xor("Xor");
            project.Add(xor);
            FromEntry(project, xor, "A");
            FromEntry(project, xor, "B");
            // The one entry value reaches A and then B, so Y is sent twice.
            ToExit(xor, "Y", project);

            // A arrives first: true ^ false; then B: true ^ true.
            Assert.Equal(new[] { true, false }, Run(project, true));
        }
    }
}
