using DALLETRA.TransformFramework.Features.Counters;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Security;
using DALLETRA.TransformFramework.Features.Utilities;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void ProjectSignature_SendsTheSignatureOfItsProject()
        {
            var project = new DataProject<int, string>("P");
            var signature = new ProjectSignature("Signature");
            // The counter is not wired to anything. It is there only so that its setting feeds the
            // signature.
            var counter = new Counter("Counter") { MaxValue = 5 };
            project.Add(signature);
            project.Add(counter);
            FromEntry(project, signature, "Get");
            ToExit(signature, "Out", project);

            string sent = Assert.Single(Run(project, 0));

            Assert.False(string.IsNullOrEmpty(sent));
            Assert.Equal(project.GetSignature(), sent);
            counter.MaxValue = 6;
            // Changing a setting on an unwired feature changes the signature, so the signature
            // covers settings as well as wiring.
            Assert.NotEqual(project.GetSignature(), sent);
        }
    }
}
