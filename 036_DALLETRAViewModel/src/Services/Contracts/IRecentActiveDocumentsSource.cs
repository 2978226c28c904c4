/*
 * Supplies the recently active documents as an array, an int position for a given document, and an
 * event raised when that set changes.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IRecentActiveDocumentsSource
    {
        WorkspaceViewModelBase[] Fetch();
        int GetPosition(WorkspaceViewModelBase info);
        event EventHandler RecentActiveDocumentsChanged;
    }
}
