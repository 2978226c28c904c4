/*
 * Menu item whose submenu lists recent projects, one RecentProjectViewModel per ProjectInfo
 * fetched from the recent-projects source. The list is rebuilt whenever the source raises
 * RecentProjectsChanged. Its length is bounded by the NumberOfRecentlyAccessedProjects setting,
 * which is reread when the settings store reports that key changed and is capped at 9. The command
 * is enabled only while the list is non-empty and does nothing itself, and OnDiscarding detaches
 * both event handlers.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;
namespace DALLETRA.ViewModel.MenuItems
{
	[ExportViewModel("DALLETRA.ViewModel.RecentProjectsMenuItemViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class RecentProjectsMenuItemViewModel : DALLETRA.MvvmCore.MenuItemViewModelBase
	{
		private IRecentProjectsSource m_source;
		private IBaseSettingsStore m_store;
		private IMostRecentMessageCache m_cache;
		private int m_mostRecentProjectListLimit;

		private RecentProjectViewModel[] m_recentlyAccessedProjects;

		[ImportingConstructor]
		public RecentProjectsMenuItemViewModel(IMediator mediator, IRecentProjectsSource source,
		                                       IBaseSettingsStore store, IMostRecentMessageCache cache)
			: base(mediator)
		{
			// The cache is not checked and is handed to each entry as given.
			ArgumentValidator.CheckForNullReference(source, "source");
			ArgumentValidator.CheckForNullReference(store, "store");

			m_source = source;
			m_store = store;
			m_cache = cache;

			source.RecentProjectsChanged += RecentProjectsSource_RecentProjectsChanged;
			store.ValueChanged += SettingsStore_ValueChanged;
			// The limit must be read before GenerateSubmenuItems passes it to Fetch; otherwise
			// Fetch would receive the default 0.
			UpdateMostRecentProjectListLimit(store);

			Header = TextResources.MenuItem_RecentProjects_Name;

			GenerateSubmenuItems();
		}

		private void RecentProjectsSource_RecentProjectsChanged(object sender, EventArgs e)
		{
			GenerateSubmenuItems();
		}
		
		private void SettingsStore_ValueChanged(object sender, EventArgs<string> e)
		{
			// Changes to any other setting key are ignored.
			if (e.Data == "NumberOfRecentlyAccessedProjects")
			{
				var tempStore = (IBaseSettingsStore) sender;
				UpdateMostRecentProjectListLimit(tempStore);
			}
		}

		private void UpdateMostRecentProjectListLimit(IBaseSettingsStore store)
		{
			MostRecentProjectListLimit = store.GetValue<int>("NumberOfRecentlyAccessedProjects");
		}

		private int MostRecentProjectListLimit
		{
			get { return m_mostRecentProjectListLimit; }
			// Only an upper cap is applied: a setting of 12 becomes 9, while 5 stays 5.
			set { m_mostRecentProjectListLimit = Math.Min(9, value); }
		}
	
		private void GenerateSubmenuItems()
		{
			// Changing the limit does not rebuild the list by itself; a new value takes effect on
			// the next RecentProjectsChanged.
			RecentlyAccessedProjects = CreateRecentProjectViewModels(m_source.Fetch(MostRecentProjectListLimit));
		}

		private RecentProjectViewModel[] CreateRecentProjectViewModels(ProjectInfo[] infos)
		{
			return infos.Select(pi => new RecentProjectViewModel(pi, m_source, m_cache)).ToArray();
		}

		public RecentProjectViewModel[] RecentlyAccessedProjects 
		{
			get { return m_recentlyAccessedProjects; }
			private set { SetProperty(ref m_recentlyAccessedProjects, value, () => RecentlyAccessedProjects); }
		}

		protected override bool CanExecuteCommand(object parameter)
		{
			return RecentlyAccessedProjects.Length > 0;
		}

		protected override void ExecuteCommand(object parameter)
		{
		}

		protected override void OnDiscarding()
		{
			base.OnDiscarding();

			m_source.RecentProjectsChanged -= RecentProjectsSource_RecentProjectsChanged;
			m_store.ValueChanged -= SettingsStore_ValueChanged;
		}
	}
}
