using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;
using Cinch;

namespace DALLETRA.ProjectEditor.Services {
    /// <summary>
    /// Overrides cursor when a dialog opens and fallbacks to last cursor when it returns.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportService(ServiceType.Both, typeof(IDialogueCursorService))]
    internal sealed class DialogueCursorService : IDialogueCursorService {
        IViewAwareStatus m_status;
        /// <summary>
        /// Each instance keeps its own saved cursor, because the service is NonShared, one per
        /// monitored view.
        /// </summary>
        Cursor m_lastCursor;

        /// <summary>
        /// Inititializes a new DialogueCursorService object.
        /// </summary>
        public DialogueCursorService() {
            // Intentionally empty
        }

        /// <summary>
        /// Monitor the given <paramref name="status"/> object for changes.
        /// </summary>
        public void Monitor(IViewAwareStatus status)
        {            
            m_status = status;
            // m_status holds only one view, so Monitor is meant to be called once per instance.
            status.ViewActivated += ViewAwareStatus_ViewActivated;
        }

        /// <summary>
        /// Reset cursor
        /// </summary>
        private void ViewAwareStatus_ViewActivated()
        {
            // The current override, for example a wait cursor, is saved before being cleared so
            // the dialog shows the normal cursor.
            m_lastCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = null;
            m_status.ViewLoaded -= ViewAwareStatus_ViewActivated;
            // Restoring is hooked up only after activation, so it always restores a cursor that
            // was actually saved.
            m_status.ViewDeactivated += ViewAwareStatus_ViewDeactivated;
        }

        /// <summary>
        /// Restore cursor
        /// </summary>
        private void ViewAwareStatus_ViewDeactivated()
        {
            Mouse.OverrideCursor = m_lastCursor;
            m_status.ViewUnloaded -= ViewAwareStatus_ViewDeactivated;
        }
    }
}
