using System.Linq;
using DALLETRA.TransformFramework.Features.LogicGates;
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
    }
}
