using System;
using DALLETRA.ViewModel.Services;
namespace DALLETRA.ViewModel.Services.Contracts
{
	public interface IRecentProjectsSource
	{
		event EventHandler RecentProjectsChanged;
		/// <summary>
		/// maxProjects is the upper bound the caller wants; the recent-projects menu caps it at 9.
		/// </summary>
		ProjectInfo[] Fetch(int maxProjects);
	}
}
