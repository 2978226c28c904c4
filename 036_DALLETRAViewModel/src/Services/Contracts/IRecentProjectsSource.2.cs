using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IRecentProjectsSource
    {
        /// <summary>
        /// maxNumber caps how many recent projects come back.
        /// </summary>
        ProjectInfo[] Fetch(int maxNumber);
        void Add(ProjectInfo info);
        void Open(ProjectInfo info);
        void Remove(ProjectInfo info);
        /// <summary>
        /// Raised after Add or Remove changes the list, so menus can rebuild.
        /// </summary>
        event EventHandler RecentProjectsChanged;
        int GetPosition(ProjectInfo info);
    }
}
