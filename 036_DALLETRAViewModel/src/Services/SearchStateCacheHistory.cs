using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Remembers the search options last used and the texts searched for, most recent first, for
    /// as long as the program runs, so each new search dialog starts where the last one ended.
    /// </summary>
    [ExportService(ServiceType.Both, typeof(ISearchStateCacheHistory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SearchStateCacheHistory : ISearchStateCacheHistory
    {
        /// <summary>
        /// The number of texts kept.
        /// </summary>
        private const int s_maximumHistoryLength = 20;

        private readonly List<string> m_history = new List<string>();

        public SearchScope Scope { get; set; }

        public bool MatchCase { get; set; }

        public bool MatchWholeWord { get; set; }

        public string[] SearchTextHistory
        {
            get { return m_history.ToArray(); }
        }

        /// <summary>
        /// Puts the text at the front; a text already in the history moves there instead of being
        /// listed twice.
        /// </summary>
        public void AddToHistory(string searchtext)
        {
            m_history.Remove(searchtext);
            m_history.Insert(0, searchtext);
            if (m_history.Count > s_maximumHistoryLength)
            {
                m_history.RemoveRange(s_maximumHistoryLength, m_history.Count - s_maximumHistoryLength);
            }
        }
    }
}
