/*
 * Tests saving, loading and hydrating projects through ProjectStore against real files. xUnit
 * builds a new instance per test, so each test gets its own temporary directory, which is created
 * in the constructor and deleted with its contents in Dispose. The mediator, directory coordinator
 * and refresh recorder are shared by every store a test builds. This lets a project saved by one
 * store be loaded by another while its path stays known to the coordinator.
 */
using System;
using System.IO;
using System.Linq;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Features.LogicGates;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class ProjectStoreTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so no two instances share a
        /// directory.
        /// </summary>
        private readonly string m_directory = Path.Combine(Path.GetTempPath(), "DALLETRA.ViewModel.Tests." + Guid.NewGuid().ToString("N"));
        private readonly Mediator m_mediator = new Mediator();
        private readonly DirectoryCoordinator m_coordinator = new DirectoryCoordinator();
        private readonly RecordingRefreshService m_refresh = new RecordingRefreshService();

        public ProjectStoreTests()
        {
            Directory.CreateDirectory(m_directory);
        }

        public void Dispose()
        {
            // Recursive, so files the test wrote go too.
            Directory.Delete(m_directory, true);
        }

        /// <summary>
        /// Uses the real FileActionFacilitator; pass null for a selector that reports no choice.
        /// </summary>
        private ProjectStore CreateStore(string chosenFile)
        {
            return new ProjectStore(m_mediator, m_coordinator, new ChosenFileSelector(chosenFile), new FileActionFacilitator(m_mediator), m_refresh);
        }

        [Fact]
        public void SavedProjectLoadsBackWithItsFeaturesWorkspaceAndFile()
        {
            string file = Path.Combine(m_directory, "Sample." + DALLETRA.TransformFramework.Features.Utilities.ProjectExtensions.ProjectFileExtension);
            var project = new Project("Sample");
            project.Add(new Inverter());
            IProject saved = null;
            // Captures the project the store announces on the mediator once a save succeeds.
            m_mediator.RegisterHandler<IProject>("ProjectSaved", p => saved = p);

            // A project never saved is saved as the file the user chooses, which becomes its path.
            Assert.True(CreateStore(file).Save(project, Workspace.Workspace.CreateEmpty("Sample")));
            Assert.Same(project, saved);
            // The coordinator records the chosen file as the project's path.
            Assert.Equal(file, m_coordinator.GetProjectPath(project));

            // A second store, so the load can't reuse the first store's state; the path comes from
            // the argument.
            var info = CreateStore(null).Load(file);

            Assert.Equal(file, info.FilePath);
            Assert.Equal("Sample", ((IFeature)info.Project).Name);
            Assert.IsType<Inverter>(info.Project.GetFeatures().Single());
            Assert.NotNull(info.Workspace);
            // Loading hands the loaded project to the refresh service.
            Assert.Contains(info.Project, m_refresh.Refreshed);
        }

        [Fact]
        public void ProjectThatCannotBeWrittenIsReportedAndNotSaved()
        {
            // The chosen file lies in a directory that does not exist, so it can't be created.
            string file = Path.Combine(m_directory, "Missing", "Sample." + DALLETRA.TransformFramework.Features.Utilities.ProjectExtensions.ProjectFileExtension);
            // Takes the place of the real facilitator so the failure is recorded by its caption
            // and reported as false.
            var facilitator = new ReportingFacilitator();
            IProject saved = null;
            m_mediator.RegisterHandler<IProject>("ProjectSaved", p => saved = p);

            var store = new ProjectStore(m_mediator, m_coordinator, new ChosenFileSelector(file), facilitator, m_refresh);

            Assert.False(store.Save(new Project("Sample"), Workspace.Workspace.CreateEmpty("Sample")));
            Assert.Equal(DALLETRA.Resources.TextResources.MessageBox_Caption_FailedToSaveProject, facilitator.ReportedCaption);
            // A failed save announces nothing.
            Assert.Null(saved);
        }

        [Fact]
        public void FileThatIsNoProjectLoadsAsNoProject()
        {
            string file = Path.Combine(m_directory, "NotAProject." + DALLETRA.TransformFramework.Features.Utilities.ProjectExtensions.ProjectFileExtension);
            // Text with the project extension that is not a project.
            File.WriteAllText(file, "not a project");

            var info = CreateStore(null).Load(file, true);

            Assert.Null(info.Project);
            // Nothing was loaded, so nothing was refreshed.
            Assert.Empty(m_refresh.Refreshed);
        }

        /// <summary>
        /// A saved layout whose root is named other than the project, as after a rename, is
        /// hydrated unlinked instead of failing.
        /// </summary>
        [Fact]
        public void WorkspaceNamedOtherThanTheProjectHydratesUnlinked()
        {
            var workspace = Workspace.Workspace.CreateEmpty("Before");

            // The workspace's root is named "Before" and the project "After".
            workspace.Hydrate(new Project("After"));

            Assert.Null(workspace.FeatureGroup);
        }
    }
}
