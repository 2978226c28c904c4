using System.Linq;
using DALLETRA.TransformFramework.Features.LogicGates;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class TemplateSourceTests
    {
        /// <summary>
        /// The template sources list what the assembly source loads; the feature library beside
        /// the program must be among it, and nothing but the program's own assemblies.
        /// </summary>
        [Fact]
        public void AssemblySourceLoadsTheFeatureLibrary()
        {
            var assemblies = new AssemblySource().Load();

            Assert.Contains(typeof(Inverter).Assembly, assemblies);
            Assert.All(assemblies, a => Assert.StartsWith("DALLETRA.", a.GetName().Name));
        }

        /// <summary>
        /// The feature tray's search matches each typed word as literal text, so a bracket the user
        /// types finds itself.
        /// </summary>
        [Fact]
        public void TemplateSearchMatchesTypedWordsAsText()
        {
            var regex = new FeatureTemplateSearchInfo("round (").SearchRegex;

            Assert.Equal(2, regex.Matches("Round (to nearest)").Count);
            Assert.DoesNotMatch(regex, "Average");
        }
    }
}
