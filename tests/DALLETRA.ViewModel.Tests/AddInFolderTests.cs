using System;
using System.IO;
using System.Linq;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.ViewModel.Services;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class AddInFolderTests
    {
        /// <summary>
        /// The type sources get the add-in library from the program's AddIns folder, with what its
        /// features need to load, so the feature tray offers them.
        /// </summary>
        [Fact]
        public void AssemblySourceLoadsTheAddInFolderWithItsFeatures()
        {
            var addIns = new AssemblySource().Load().Single(a => a.GetName().Name == "DALLETRA.AddIns");

            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AddIns"), Path.GetDirectoryName(addIns.Location));
            Assert.Equal(new[] { "GeoPlanet", "TwitterSearch", "TwitterTrends" },
                addIns.GetExportedTypes().Where(t => t.IsDefined(typeof(FeatureAttribute), false)).Select(t => t.Name).OrderBy(n => n));
        }
    }
}
