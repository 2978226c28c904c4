/*
 * Backs the search options dialog and keeps its state in an injected history object. On
 * construction it offers the scope choices, picks the remembered scope when it is offered, and
 * loads the remembered case and whole-word flags and the latest search text. Scopes are shown by
 * display name, and setting a name looks up the matching scope in a fixed table. The dialog may
 * proceed only with non-empty search text. StoreState writes the current choices back to the
 * history and adds the text to its list.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using MEFedMVVM.ViewModelLocator;
using Cinch;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Contracts;



namespace DALLETRA.ViewModel
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.SearchOptionSelectorWindowViewModel")]
    sealed class SearchOptionSelectorWindowViewModel : 
                DialogViewModelBase,
                ISearchOptionSelector,
                ISearchStateCache
    {
        /// <summary>
        /// Pairs a scope value with its display text; a default instance has a null Name, which the
        /// selection setter uses to detect a failed lookup.
        /// </summary>
        struct SearchScopeNamePair
        {
            public SearchScope Scope
            {
                get;
                set;
            }

            public string Name
            {
                get;
                set;
            }
        }

        /// <summary>
        /// The table order is the order in which scope names are offered.
        /// </summary>
        private static SearchScopeNamePair[] s_pairs =
        {
            new SearchScopeNamePair()
            {
                Scope = SearchScope.Project,
                Name = TextResources.SearchScopeName_Project,
            },
            new SearchScopeNamePair()
            {
                Scope = SearchScope.ActiveGroupView,
                Name = TextResources.SearchScopeName_ActiveGroupView,
            },
            new SearchScopeNamePair()
            {
                Scope = SearchScope.ActiveGroupViewSelectedItems,
                Name = TextResources.SearchScopeName_ActiveGroupViewSelectedItems,
            },
        };

        ISearchStateCacheHistory m_history;


        string[] m_searchScopeOptionNames;

        string m_selectedSearchOptionName;

        bool m_matchCase;

        bool m_matchWholeWord;

        /// <summary>
        /// Starts empty, but LoadStateFromHistory sets it to null when the history holds no text.
        /// </summary>
        string m_searchText = string.Empty;


        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        [ImportingConstructor]
        public SearchOptionSelectorWindowViewModel(
            IViewAwareStatus status,
            IMediator mediator,
            ISearchStateCacheHistory history
		) : base(status, mediator)
        {
            ArgumentValidator.CheckForNullReference(history, "history");

            m_history = history;

            // Offers only the project scope at first; SetScopeOptions can be called again to
            // change the choice.
            SetScopeOptions(SearchScope.Project);

            // SetScopeOptions has already taken the history's scope where it is offered.
            LoadStateFromHistory();
        }

        void LoadStateFromHistory()
        {
            this.MatchCase = this.m_history.MatchCase;
            this.MatchWholeWord = this.m_history.MatchWholeWord;
            // FirstOrDefault gives the first history entry, or null when the history is empty,
            // which leaves CanProceed false.
            this.SearchText =
                this.m_history.SearchTextHistory.FirstOrDefault();
        }

        #region ISearchOptionSelector implementation


        /// <inheritdoc />
        public void SetScopeOptions(SearchScope options)
        {
            // A pair is offered when all of its flag bits are set in options; for example, options
            // combining Project and ActiveGroupView offer those two names in table order.
            SearchScopeOptionNames = (
                from p in s_pairs
                where ((options & p.Scope) == p.Scope)
                select p.Name
            ).ToArray();

            string scopeName = GetHistorySearchOptionName();

            string[] searchScopeOptionNames = this.SearchScopeOptionNames;
            
            // Keeps the remembered scope when it is still offered; otherwise it falls back to the
            // first offered name.
            if (searchScopeOptionNames.Contains(scopeName))
            {
                SelectedSearchOptionName = scopeName;
            }
            else
            {
                SelectedSearchOptionName = searchScopeOptionNames.FirstOrDefault();
            }
        }

        string GetHistorySearchOptionName()
        {
            SearchScope scope = m_history.Scope;

            // Matches the stored scope exactly; a value not in the table yields null, which is
            // never among the offered names.
            return (
                from p in s_pairs
                where p.Scope == scope
                select p.Name
            ).FirstOrDefault();
        }

        /// <inheritdoc />
        protected override void ViewLoaded()
        {
            base.ViewLoaded();
            OnFocusRequested("SearchText");
        }

        /// <inheritdoc />
        public string[] SearchScopeOptionNames
        {
            get
            {
                return m_searchScopeOptionNames;
            }

            private set
            {
                SetProperty(ref m_searchScopeOptionNames, value, () => SearchScopeOptionNames);
            }
        }

        /// <inheritdoc />
        public string SelectedSearchOptionName
        {
            get
            {
                return m_selectedSearchOptionName;
            }

            set
            {
                // Looks up the pair by display name; an unknown name throws before any state
                // changes, and Scope is updated after the name so the two stay paired.
                SearchScopeNamePair pair =
                    s_pairs.FirstOrDefault(p => (p.Name == value));

                if (pair.Name == null)
                {
                    throw new ArgumentException(
                        "The supplied name does not match one of the permitted values."
                    );
                }

                SetProperty(ref m_selectedSearchOptionName, value, () => SelectedSearchOptionName);
                // Scope is an auto property and raises no change notification of its own.
                this.Scope = pair.Scope;
            }
        }

        /// <inheritdoc />
        public SearchScope Scope { get; set; }

        /// <inheritdoc />
        public bool MatchCase
        {
            get
            {
                return m_matchCase;
            }
            set
            {
                SetProperty(ref m_matchCase, value, () => MatchCase);
            }
        }

        /// <inheritdoc />
        public bool MatchWholeWord
        {
            get
            {
                return m_matchWholeWord;
            }
            set
            {
                SetProperty(ref m_matchWholeWord, value, () => MatchWholeWord);
            }
        }

        /// <inheritdoc />
        public string SearchText
        {
            get 
            { 
                return m_searchText; 
            }
            set 
            { 
                SetProperty(ref m_searchText, value, () => SearchText); 
            }
        }

        /// <inheritdoc />
        public string[] SearchTextHistory
        {
            get
            {
                // Reads through to the history on each call, so entries added by StoreState appear
                // here.
                return m_history.SearchTextHistory;
            }
        }

        #endregion

        /// <remarks>
        /// Simulates the enabling/disabling of the command
        /// when the text field is empty/non-empty. 
        /// </remarks>
        protected override bool CanProceed(object param = null)
        {
            return !string.IsNullOrEmpty(this.SearchText);
        }

        #region ISearchStateCache implementation

        /// <inheritdoc />
        public void StoreState()
        {
            m_history.Scope = this.Scope;
            m_history.MatchCase = this.MatchCase;
            m_history.MatchWholeWord = this.MatchWholeWord;

            string searchText = this.SearchText;

            // Null or empty text is not added to the history, although the scope and flags above
            // are always stored.
            if (!string.IsNullOrEmpty(searchText))
            {
                m_history.AddToHistory(searchText);
            }
        }

        #endregion
    }
}
