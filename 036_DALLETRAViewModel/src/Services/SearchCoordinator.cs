/*
 * Runs text searches over the current project, the active feature group view or the selected
 * features and connectors, and publishes the results through Matches and MatchesChanged.
 * PerformSearch builds a regex and a closure over context read from the message cache, then runs
 * the closure as a long operation. PerformLastSearch repeats this with the stored selector, and an
 * unsupported scope clears the results.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Text.RegularExpressions;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Extensions;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// Responsible for performing searches, and notifying clients when search results become available.
	/// </summary>
	[ExportService(ServiceType.Both, typeof(ISearchCoordinator))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	internal sealed class SearchCoordinator : LongOperationPerformer, ISearchCoordinator
	{
		[ImportingConstructor]
		public SearchCoordinator(IMostRecentMessageCache cache, IPasswordPromptNegationManager promptNegationManager)
		{
			ArgumentValidator.CheckForNullReference(cache, "cache");
			ArgumentValidator.CheckForNullReference(promptNegationManager, "promptNegationManager");
			m_cache = cache;
			m_promptNegationManager = promptNegationManager;
			// Starts with the shared empty array, so Matches is not null before the first search.
			ClearMatches();
		}
		
		public void PerformSearch(ISearchOptionSelector selector)
		{
			// A null selector is ignored and does not replace m_lastSelector, so PerformLastSearch
			// before any search does nothing.
			if (selector == null)
				return;
			// Stored before the function is built, so PerformLastSearch keeps this selector even
			// when its scope clears the matches.
			m_lastSelector = selector;
			var searchFunction = CreateFunction(selector);
			if (searchFunction == null)
			{
				ClearMatches();
				return;
			}
			PerformLongOperation(() => { this.Matches = searchFunction(); });
		}

		public void PerformLastSearch()
		{
			PerformSearch(m_lastSelector);
		}

		private void ClearMatches()
		{
			this.Matches = NoMatches;
		}

		private Func<IMatchInfo[]> CreateFunction(ISearchOptionSelector selector)
		{
			RegexOptions regexOptions = selector.MatchCase ? RegexOptions.None : RegexOptions.IgnoreCase;
			bool wholeWord = selector.MatchWholeWord;
			// A null search text becomes an empty pattern; the regex is built here, so an invalid
			// pattern throws from PerformSearch before any long operation starts.
			string pattern = selector.SearchText ?? string.Empty;
			if (wholeWord)
				pattern = pattern.CreateWholeWordRegexSearchString();
			var regex = new Regex(pattern, regexOptions);
			switch (selector.Scope)
			{
				// Context is read from the cache when the search is requested and captured by the
				// closure, so later cache changes do not affect this search.
				case SearchScope.Project							: var p = GetCurrentProject();
																	  return () => SearchProject(p, regex);
				case SearchScope.ActiveGroupView					: var fg = GetActiveViewGroup();
																	  return () => SearchFeatureGroup(fg, regex);
				case SearchScope.ActiveGroupViewSelectedItems		: var fs = GetActiveFeatureService();
																	  var cs = GetActiveConnectorService();
																	  return () => SearchActiveGroupViewSelectedItems(fs, cs, regex);
																	 
			}
			return null;
		}

		private IProject GetCurrentProject()
		{
			var args = GetCacheItem<SetCurrentProjectInfo>("SetCurrentProject");
			return args == null ? null : args.Project;
		}

		private IFeatureGroup GetActiveViewGroup()
		{
			var xvm = GetCacheItem<FeatureGroupContentViewModel>("SetActiveFeatureGroupContentViewModel");
			return xvm == null ? null : xvm.FeatureGroup;
		}

		private IFeatureService GetActiveFeatureService()
		{
			return GetCacheItem<IFeatureService>("SetActiveFeatureService");
		}

		private IConnectorService GetActiveConnectorService()
		{
			return GetCacheItem<IConnectorService>("SetActiveConnectorService");
		}

		/// <summary>
		/// Returns default(T), which is null for the types used here, when no message is cached
		/// under the key.
		/// </summary>
		private T GetCacheItem<T>(string messageKey)
		{
			T result;
			return m_cache.GetMostRecentMessage<T>(messageKey, out result) ? result : default(T);
		}

		private IMatchInfo[] SearchProject(IProject project, Regex regex)
		{
			// The project is searched as a feature group with depth -1, while a single group view
			// uses depth 0; both values go straight to Find.
			return SearchFeatureGroup(project, regex, -1);
		}

		private IMatchInfo[] SearchFeatureGroup(IFeatureGroup group, Regex regex)
		{
			return SearchFeatureGroup(group, regex, 0);
		}

		private IMatchInfo[] SearchFeatureGroup(IFeatureGroup group, Regex regex, int depth)
		{
			var infos = NoMatches;
			if (group != null)
				m_promptNegationManager.PerformPromptFreeOperation(() =>
				{
					infos = group.Find(regex, includeEmbeddedElements: false, includeContainedElements: true, depth: depth);
				});
			return infos;
		}

		private IMatchInfo[] SearchActiveGroupViewSelectedItems(IFeatureService fs, IConnectorService cs, Regex regex)
		{
			if (fs == null && cs == null)
				return NoMatches;
			var domain = new System.Collections.Generic.List<IHierarchicalComponent>();
			// Selected features are added before selected connectors, and OfType drops items that
			// are not IHierarchicalComponent.
			if (fs != null)
				domain.AddRange(fs.SelectedFeatures.OfType<IHierarchicalComponent>());
			if (cs != null)
				domain.AddRange(cs.SelectedConnectors.OfType<IHierarchicalComponent>());
			return SearchDomain(domain, regex);
		}

		private IMatchInfo[] SearchDomain(System.Collections.Generic.IEnumerable<IHierarchicalComponent> domain, Regex regex)
		{
			var infos = new System.Collections.Generic.List<IMatchInfo>();
			foreach (var item in domain)
			{
				var captures = item.GetMatchInfo(regex);
				// Items whose GetMatchInfo returns null have no match and are left out.
				if (captures != null)
					infos.Add(new MatchInfo(item, captures));
			}
			return infos.ToArray();
		}

		public IMatchInfo[] Matches
		{
			get{ return m_matches; }
			// Every assignment raises MatchesChanged, even when the same array is assigned again.
			private set
			{
				m_matches = value;
				OnMatchesChanged();
			}
		}

		private readonly IMostRecentMessageCache m_cache;
		private readonly IPasswordPromptNegationManager m_promptNegationManager;
		private ISearchOptionSelector m_lastSelector;
		private IMatchInfo[] m_matches;
		private static readonly IMatchInfo[] NoMatches = new IMatchInfo[0];

		#region Events

		public event EventHandler MatchesChanged;

		private void OnMatchesChanged()
		{
			var eh = this.MatchesChanged;
			if (eh != null)
				eh(this, EventArgs.Empty);
		}

		#endregion
	}
}
