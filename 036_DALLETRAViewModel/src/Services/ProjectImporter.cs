namespace DALLETRA.ViewModel.Services
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.TransformFramework.Features.Utilities;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Workspace;

    /// <summary>
    /// Provides the ability to import a project's feature into a feature group.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Runtime, typeof(IProjectImporter))]
    internal sealed class ProjectImporter : IProjectImporter
    {
        /// <summary>
        /// The file-selector with which to use to select files.
        /// </summary>
        private readonly IPersistentFileSelector m_selector;

        /// <summary>
        /// The project store with which to use to save loaded projects.
        /// </summary>
        private readonly IProjectStore m_store;

        /// <summary>
        /// The workspace resolver with which to use to resolve components
        /// </summary>
        private readonly IWorkspaceResolver m_resolver;

        /// <summary>
        /// Defines the mediator through which communication between cooperating components may occur.
        /// </summary>
        private readonly IMediator m_mediator;

        /// <summary>
        /// Initializes a new instance of the ProjectImporter class with the
        /// provided project selector.
        /// </summary>
        /// <param name="selector">The project selector with which to use to select project files.</param>
        /// <param name="store">The project store with which to use to save loaded projects.</param>
        /// <param name="resolver">The workspace resolver with which to use to resolve components.</param>
        /// <param name="mediator">The mediator through which communication between cooperating components may occur.</param>
        [ImportingConstructor]
        public ProjectImporter(IPersistentFileSelector selector, IProjectStore store, IWorkspaceResolver resolver, IMediator mediator)
        {
            // Check arguments
            ArgumentValidator.CheckForNullReference(selector, "selector");
            ArgumentValidator.CheckForNullReference(store, "store");
            ArgumentValidator.CheckForNullReference(resolver, "resolver");
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            // Cache the arguments
            m_selector = selector;
            m_store = store;
            m_resolver = resolver;
            m_mediator = mediator;
        }

        #region IProjectImporter Members

        /// <summary>
        /// Imports the feature into the given target feature group.
        /// </summary>
        /// <param name="target">The feature group into which to import.</param>
        /// <returns>True if the feature was imported, false if otherwise.</returns>
        public bool ImportProject(IFeatureGroup target)
        {
            bool result = false;

            // Try to select a file
            string fileName = m_selector.SelectFile(TextResources.ProjectFileSelectorDialog_Filter, ProjectExtensions.ProjectFileExtension);
            // A null file name means nothing was selected. Nothing is then loaded, and false is
            // returned.
            if (fileName != null)
            {
                // Load the given file and extract the feature
                var info = m_store.Load(fileName);
                var feature = info.Project;
                // A loaded file without a project gives false, and nothing is registered with the
                // target.
                result = feature != null;

                if (result)
                {
                    // Register feature's workspace
                    var mergeInfo = new WorkspaceMergeInfo(new [] {feature}, new DALLETRA.TransformFramework.Connections.Connection[0], info.Workspace);
                    // The workspace is registered with the target before the feature is added.
                    // Only the single feature is passed, with an empty connection set.
                    m_resolver.AddWorkspace(target, mergeInfo);

                    // Refresh the object name so that it is unique
                    var name = feature.Name;
                    // The unique name is resolved against the target's existing features. The
                    // workspace then gets the same name, so the two stay matched.
                    target.SetUniqueFeatureName(FeatureGroupExtensions.FeatureAction.Add, ref name);
                    feature.Name = name;

                    // Refresh the workspace name too
                    var workspace = mergeInfo.Workspace;
                    if (workspace != null)
                    {
                        workspace.Name = name;
                    }

                    // Try to add the feature; action may fail if the feature's a site
                    m_mediator.NotifyColleagues("AboutToAddNonLocationalFeature", target);

                    // Importing client needs to know
                    m_mediator.NotifyColleagues("ImportingProject", true);
                    // The true/false ImportingProject messages bracket the add. The finally block
                    // makes sure false is sent even when Add throws. The result becomes the value
                    // that Add returns.
                    try
                    {
                        result = target.Add(feature);
                    }
                    finally
                    {
                        m_mediator.NotifyColleagues("ImportingProject", false);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
