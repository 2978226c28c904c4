namespace DALLETRA.ViewModel.Reference
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    /// <summary>
    /// Holds information on a Search operation made on the ResourceProvider
    /// </summary>
    public sealed class FeatureTemplateSearchInfo
    {
        private struct ScoredViewModel
        {
            public FeatureTemplateViewModel ViewModel;
            public int Score;
        }

        private int m_lowestScore;

        /// <summary>
        /// Initializes a new instance of the FeatureTemplateSearchInfo class.
        /// </summary>
        /// <param name="searchText">the text to use as the basis of the search
        /// operation
        /// </param>
        public FeatureTemplateSearchInfo(string searchText)
            : this(searchText, 1)
        {
        }

        private List<ScoredViewModel> m_list = new List<ScoredViewModel>();

        /// <summary>
        /// Initializes a new instance of the FeatureTemplateSearchInfo class.
        /// </summary>
        /// <param name="searchText">the text to use as the basis of the search
        /// operation
        /// </param>
        /// <param name="lowestScore">the lowest score allowable for an item to
        /// be considered a match
        /// </param>
        public FeatureTemplateSearchInfo(string searchText, int lowestScore)
        {
            this.SearchRegex = CreateRegex(searchText);
            m_lowestScore = lowestScore;
        }

        private static Regex CreateRegex(string text)
        {
            // Whitespace runs become alternation, so "add  number" matches either "add" or
            // "number"; null yields an empty pattern that matches any text.
            text = (text == null) ? string.Empty : string.Join("|", Regex.Split(text.Trim(), @"\s+").Select(w => Regex.Escape(w)).ToArray());
            // The search words are matched as literal text, so characters such as "(" have no
            // pattern meaning.
            return new Regex(text, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        }

        /// <summary>
        /// Gets the regular expression
        /// </summary>
        public Regex SearchRegex
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds the given view model and score to the search results
        /// </summary>
        /// <param name="viewModel">view model contained in search result
        /// </param>
        /// <param name="score">score corresponding to the given view model
        /// </param>
        public void Add(FeatureTemplateViewModel viewModel, int score)
        {
            // Scores below the threshold are dropped; with the default threshold of 1, scores of
            // zero or less never appear.
            if (score >= m_lowestScore)
            {
                m_list.Add(new ScoredViewModel() { ViewModel = viewModel, Score = score });
            }
        }

        /// <summary>
        /// Gets the ordered view models corresponding to the search results
        /// </summary>
        public FeatureTemplateViewModel[] ViewModels
        {
            get
            {
                // Sorting comes before grouping so each type keeps only its highest-scoring entry,
                // with ties broken by template name; groups keep the order in which they first
                // appear.
                return m_list.OrderByDescending(v => v.Score).ThenBy(v => v.ViewModel.TemplateName).GroupBy(v => v.ViewModel.Type).Select(g => g.ElementAt(0).ViewModel).ToArray();
            }
        }
    }
}
