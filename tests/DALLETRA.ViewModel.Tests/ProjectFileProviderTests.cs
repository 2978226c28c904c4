using System;
using System.IO;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Features.LogicGates;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.ResourceProviders;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class ProjectFileProviderTests
    {
        /// <summary>
        /// A project-host feature reads, through its file-based provider, the file the editor saved.
        /// </summary>
        [Fact]
        public void TheProjectFileProviderReadsAProjectTheEditorSaved()
        {
            // A unique name in the temp directory keeps runs apart.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".mi2proj");
            var mediator = new Mediator();
            var store = new ProjectStore(mediator, new DirectoryCoordinator(), new ChosenFileSelector(file),
                new FileActionFacilitator(mediator), new RecordingRefreshService());
            var project = new Project("Saved");
            project.Add(new Inverter());
            try
            {
                // The store writes the project together with its workspace.
                Assert.True(store.Save(project, Workspace.Workspace.CreateEmpty("Saved")));

                var result = new FileBasedProjectProvider { FilePath = new FilePath { Path = file } }.GetResource();

                Assert.False(result.Failed, result.FailureReason);
                // The provider must read back the editor's file with the project's name and its
                // one feature.
                Assert.Equal("Saved", ((IFeature)result.Resource).Name);
                Assert.IsType<Inverter>(result.Resource.GetFeatures().Single());
            }
            finally
            {
                // Saving may write companion files with the same base name, so every file matching
                // it is deleted.
                foreach (string saved in Directory.GetFiles(Path.GetTempPath(), Path.GetFileNameWithoutExtension(file) + ".*"))
                    File.Delete(saved);
            }
        }
    }
}
