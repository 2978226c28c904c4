/*
 * Opens a project in four steps: the dirty monitor must agree that the current project can close,
 * the user picks a file through the selector using the project filter and extension, the store
 * loads it, and the assimilator takes in the result. If the monitor refuses or no file is picked,
 * nothing else happens.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Shared makes the container hand every importer the same instance.
    /// </summary>
    [ExportService(ServiceType.Runtime, typeof(IProjectOpener))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ProjectOpener : IProjectOpener
    {
        IPersistentFileSelector m_selector;
        IProjectStore m_store;
        IProjectAssimilator m_assimilator;
        IDirtyMonitor m_monitor;

        /// <summary>
        /// The monitor is imported under the "DirtyProjectMonitor" contract name, which selects
        /// that one IDirtyMonitor export.
        /// </summary>
        [ImportingConstructor]
        public ProjectOpener(
            IPersistentFileSelector selector,
            IProjectStore store,
            IProjectAssimilator assimilator,
            [Import("DirtyProjectMonitor", typeof(IDirtyMonitor))]
            IDirtyMonitor monitor)
        {
            ArgumentValidator.CheckForNullReference(selector, "selector");
            ArgumentValidator.CheckForNullReference(store, "store");
            ArgumentValidator.CheckForNullReference(assimilator, "assimilator");
            ArgumentValidator.CheckForNullReference(monitor, "monitor");

            this.m_selector = selector;
            this.m_store = store;
            this.m_assimilator = assimilator;
            this.m_monitor = monitor;
        }

        public void OpenProject()
        {
            // Asking first means the file dialog is never shown when the open project is to be
            // kept.
            if (this.m_monitor.CanClose())
            {
                string fileName = m_selector.SelectFile(TextResources.ProjectFileSelectorDialog_Filter, ProjectExtensions.ProjectFileExtension);
                // A null file name means no file was picked, and loading is skipped.
                if (fileName != null)
                {
                    // Exceptions from Load or Assimilate are not caught here and reach the caller.
                    OpenedProjectInfo info = m_store.Load(fileName);
                    m_assimilator.Assimilate(info);
                }
            }
        }
    }
}
