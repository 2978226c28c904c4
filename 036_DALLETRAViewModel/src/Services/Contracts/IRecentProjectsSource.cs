using System;
using DALLETRA.ViewModel.Services;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IRecentProjectsSource
    {
        /// <summary>
        /// maxProjects caps how many recent projects come back.
        /// maxProjects is the upper bound the caller wants; the recent-projects menu caps it at 9.
        /// </summary>
        ProjectInfo[] Fetch(int maxProjects);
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
