using System.Text.RegularExpressions;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Text;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class TextTests
    {
        [Fact]
        public void MatchFinder_SendsEveryMatch()
        {
            var project = new DataProject<string, string[]>("P");
            // \d+ takes each whole run of digits, so "b22" yields "22" rather than "2" twice.
            var finder = new MatchFinder("Find") { Expression = new Regex(@"\d+") };
            project.Add(finder);
            FromEntry(project, finder, "In");
            ToExit(finder, "Matches", project);

            // Mono cannot serialise a Regex, so this project runs without travelling as bytes.
            string[] matches = Assert.Single(RunInPlace(project, "a1 b22 c333"));

            Assert.Equal(new[] { "1", "22", "333" }, matches);
        }
    }
}
