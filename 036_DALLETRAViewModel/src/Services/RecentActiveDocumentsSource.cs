/*
 * Keeps one shared, most-recent-first list of the workspace documents that take part in the window
 * list, fed by mediator messages. Activation moves a document to the front. Becoming docked or
 * floating appends it, and leaving both states removes it. Each change raises
 * RecentActiveDocumentsChanged. Fetch returns the first nine entries and GetPosition gives an
 * entry's index. Discarding unregisters the three handlers registered in the constructor.
 */
namespace DALLETRA.ViewModel.Services
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.ViewModel.Services.Contracts;
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportService(ServiceType.Runtime, typeof(IRecentActiveDocumentsSource))]
    public sealed class RecentActiveDocumentsSource : Discardable, IRecentActiveDocumentsSource
    {
        private List<WorkspaceViewModelBase> m_recentDocuments = new List<WorkspaceViewModelBase>();
        [ImportingConstructor]
        public RecentActiveDocumentsSource(IMediator mediator)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");

            Mediator = mediator;

            mediator.RegisterHandler<WorkspaceViewModelBase>("IsActiveDocumentChanged", this.IsActiveDocumentChanged);
            mediator.RegisterHandler<WorkspaceViewModelBase>("IsDocumentChanged", this.IsDocumentOrFloatingChanged);
            mediator.RegisterHandler<WorkspaceViewModelBase>("IsFloatingChanged", this.IsDocumentOrFloatingChanged);
        }

        private IMediator Mediator
        {
            get;
            set;
        }

        private void IsActiveDocumentChanged(WorkspaceViewModelBase viewModel)
        {
            // Only activation reorders the list; deactivation does nothing. Removing first keeps
            // each document in the list once: with [A, B, C], activating B gives [B, A, C].
            if (viewModel.IsActiveDocument && viewModel.IsWindowListParticipant)
            {
                m_recentDocuments.Remove(viewModel);
                m_recentDocuments.Insert(0, viewModel);

                this.OnRecentActiveDocumentsChanged();
            }
        }

        private void IsDocumentOrFloatingChanged(WorkspaceViewModelBase viewModel)
        {
            if (!viewModel.IsWindowListParticipant)
                return;

            // Newly docked or floating documents go to the end, so they rank below every activated
            // one until they are activated themselves.
            if (viewModel.IsDocument || viewModel.IsFloating)
            {
                if (!m_recentDocuments.Contains(viewModel))
                    m_recentDocuments.Add(viewModel);
            }
            else
            {
                m_recentDocuments.Remove(viewModel);
            }

            // Raised for every window-list participant, even when the list did not change.
            this.OnRecentActiveDocumentsChanged();
        }

        public WorkspaceViewModelBase[] Fetch()
        {
            // Returns at most nine entries; a shorter list is returned whole.
            return m_recentDocuments.Take(9).ToArray();
        }

        public int GetPosition(WorkspaceViewModelBase info)
        {
            // Returns -1 when the document is not in the list.
            return m_recentDocuments.IndexOf(info);
        }

        public event EventHandler RecentActiveDocumentsChanged;

        private void OnRecentActiveDocumentsChanged()
        {
            // Copying the delegate first means that a handler removed between the null check and
            // the call cannot cause a null invocation.
            EventHandler temp = this.RecentActiveDocumentsChanged;

            if (temp != null)
                temp(this, EventArgs.Empty);
        }

        protected override void OnDiscarding()
        {
            // Each call passes the same message name and method as the matching registration in
            // the constructor.
            Mediator.UnregisterHandler<WorkspaceViewModelBase>("IsActiveDocumentChanged", this.IsActiveDocumentChanged);
            Mediator.UnregisterHandler<WorkspaceViewModelBase>("IsDocumentChanged", this.IsDocumentOrFloatingChanged);
            Mediator.UnregisterHandler<WorkspaceViewModelBase>("IsFloatingChanged", this.IsDocumentOrFloatingChanged);
        }
    }
}
