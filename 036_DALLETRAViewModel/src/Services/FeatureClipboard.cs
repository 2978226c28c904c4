namespace DALLETRA.ViewModel.Services
{
    using MEFedMVVM.ViewModelLocator;
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using DALLETRA.Common;
    using DALLETRA.Serialization;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.TransformFramework.Connections;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.ViewModel.Workspace;

    /// <summary>
    /// Represents a clipboard for feature transfer between feature groups.
    /// </summary>
    [Serializable]
    [ExportService(ServiceType.Both, typeof(IFeatureClipboard))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class FeatureClipboard : IFeatureClipboard
    {
        /// <summary>
        /// Defines the object that resolves feature group relationships into
        /// object hierarchical structures.
        /// </summary>
        [NonSerialized]
        private IWorkspaceResolver m_resolver;

        /// <summary>
        /// Defines the object via which long-running operations are performed.
        /// </summary>
        [NonSerialized]
        private ILongOperationService m_service;

        /// <summary>
        /// Defines the backing store for the 'PasteInfo' property.
        /// </summary>
        [NonSerialized]
        private WorkspaceMergeInfo m_pasteInfo;

        /// <summary>
        /// Initializes a new instance of the FeatureClipboard class with the
        /// given resolver and long-operation service.
        /// </summary>
        /// <param name="resolver">
        /// The object that resolves feature group relationships into
        /// object hierarchical structures.
        /// </param>
        /// <param name="service">The object via which long-running operations are performed.</param>
        [ImportingConstructor]
        public FeatureClipboard(IWorkspaceResolver resolver, ILongOperationService service)
        {
            // Ensure the arguments are valid
            ArgumentValidator.CheckForNullReference(resolver, "resolver");
            ArgumentValidator.CheckForNullReference(service, "service");

            // Cache the arguments
            m_resolver = resolver;
            m_service = service;
        }

        #region IFeatureClipboard Members

        /// <summary>
        /// Loads the given selected features into the clipboard.
        /// </summary>
        /// <param name="features">The features to load into the clipboard.</param>
        /// <param name="connections">The connections among the given features.</param>
        public void LoadClipboard(IFeature[] features, Connection[] connections)
        {
            // Check arguments
            if (features == null || features.Length == 0)
            {
                // Null or empty input clears the paste data, so CanPaste becomes false. The system
                // clipboard is left as it is.
                m_pasteInfo = null;
                return;
            }

            // Every field is marked NonSerialized, so the copy placed on the system clipboard
            // carries no data and acts only as a marker. The data pasted always comes from
            // m_pasteInfo on this shared instance.
            m_service.Invoke(() =>
            {
                // Determine the associated workspace
                var workspace = m_resolver.GetWorkspace(features, connections,
                                                        WorkspaceOperationContext.Copy);

                // Create the component references
                m_pasteInfo = new FeaturePasteInfo(features, connections, workspace);

                // Populate the clipboard static with this instance
                System.Windows.Clipboard.SetData(DataFormats.Serializable, this);
            });
        }

        /// <summary>
        /// Gets a value indicating whether the feature-clipboard can be pasted or not.
        /// </summary>
        /// <returns>True if the clipboard can be pasted, false otherwise.</returns>
        public bool CanPaste
        {
            get
            {
                var features = m_pasteInfo == null ? null : m_pasteInfo.Features;
                // Pasting also needs the system clipboard to still hold a FeatureClipboard. A
                // later copy by any other source therefore disables paste.
                return features != null && features.Length > 0 && FeatureClipboardIsInWindowsClipboard();
            }
        }

        /// <summary>
        /// Pastes the clipboard's content into a new workspace.
        /// </summary>
        /// <returns>The workspace to be pasted into.</returns>
        public WorkspaceMergeInfo Paste()
        {
            // Create the clone object
            WorkspaceMergeInfo info = null;
            // Cloning through serialization gives each paste its own copy, so the same clipboard
            // content can be pasted repeatedly.
            m_service.Invoke(() => info = SerializationUtil.Clone(m_pasteInfo));

            // Done
            return info;
        }

        #endregion

        private static bool FeatureClipboardIsInWindowsClipboard()
        {
            // Only the type of the clipboard object is checked, not its contents.
            return (System.Windows.Clipboard.GetData(DataFormats.Serializable) as FeatureClipboard) != null;
        }
    }
}
