using System.ComponentModel.Composition;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// View-Model part to view and manipulate a feature tray, i.e. a list of custom
    /// built feature templates in which we can define defaults, category names etc.,
    /// from where we can create features by drag'n'drop.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.FeatureTrayViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class FeatureTrayViewModel : WorkspaceViewModelBase
    {
        private FeatureTemplateViewModel m_selectedFeatureTemplate;
        private DelayedDispatcherAction<string> m_delayedSearch;
        private string m_searchText;
        private bool m_searchAreaIsExpanded;
        /// <summary>
        /// Starts as true because there are no results before the first search.
        /// </summary>
        private bool m_noSearchItems = true;
        private FeatureTemplateSearchInfo m_searchInfo;

        /// <summary>
        /// Creates a new <see cref="FeatureTrayViewModel"/> instance.
        /// </summary>
        [ImportingConstructor]
        public FeatureTrayViewModel(IMediator mediator)
            : base(mediator)
        {
            Title = TextResources.Title_FeatureTray;
            SearchCommand = new RelayCommand(ExecuteSearchCommand);
            m_delayedSearch = new DelayedDispatcherAction<string>(s => PerformSearch(s), null);
        }

        /// <summary>
        /// Typical of the methods called from the constructor to facilitate the
        /// setting up of mediator registrations to allow this instance to receive the
        /// various messages sent by other instances through an implementation of
        /// <see cref="IMediator"/>, in this case to receive the various notifications that
        /// drive the feature tray.
        /// </summary>
        /// <param name="registrar">Utility for performing the mediator registration.</param>
        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<object>("ShowFeatureTray", Show);
            registrar.Add<FeatureTemplateViewModel>("FeatureTemplateSelected", SetSelectedFeatureTemplate);
            registrar.Add<FeatureTemplateViewModel>("FeatureTemplateDeselected", ClearSelectedFeatureTemplate);
        }

        /// <summary>
        /// Sets the selected feature template, unselecting any previously
        /// selected feature template.
        /// </summary>
        /// <param name="viewModel">The last feature template to be selected, or
        /// <see langword="null"/> if no feature template is selected.</param>
        private void SetSelectedFeatureTemplate(FeatureTemplateViewModel viewModel)
        {
            SelectedFeatureTemplate = viewModel;
        }

        /// <summary>
        /// Clears the selected feature template, if there is one.
        /// </summary>
        /// <param name="viewModel">The feature template to be deselected.</param>
        private void ClearSelectedFeatureTemplate(FeatureTemplateViewModel viewModel)
        {
            // Clears the selection only if the template being deselected is the one currently
            // selected, so a late deselect of an older template is ignored.
            if (SelectedFeatureTemplate == viewModel)
            {
                SelectedFeatureTemplate = null;
            }
        }

        /// <summary>
        /// Gets or sets the selected feature template.
        /// </summary>
        /// <value>The selected feature template.</value>
        public FeatureTemplateViewModel SelectedFeatureTemplate
        {
            get
            {
                return m_selectedFeatureTemplate;
            }
            private set
            {
                FeatureTemplateViewModel oldTemplateViewModel = m_selectedFeatureTemplate;
                // Side effects run only when the value actually changed: the old template is
                // unselected and the change is announced.
                if (SetProperty(ref m_selectedFeatureTemplate, value, () => SelectedFeatureTemplate))
                {
                    if (oldTemplateViewModel != null)
                    {
                        oldTemplateViewModel.IsSelected = false;
                    }
                    AnnounceSelectedFeatureTemplate();
                }
            }
        }

        /// <summary>
        /// Announces via the mediator that the <see cref="SelectedFeatureTemplate"/> property
        /// has changed.
        /// </summary>
        public void AnnounceSelectedFeatureTemplate()
        {
            Mediator.NotifyColleagues("SelectedFeatureTemplateChanged", SelectedFeatureTemplate);
        }

        /// <summary>
        /// Gets or sets the text currently used for searching.
        /// </summary>
        public string SearchText
        {
            get { return m_searchText; }
            set
            {
                m_searchText = value;
                OnPropertyChanged(() => SearchText);
                m_delayedSearch.Queue(value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the search area must be shown (or not).
        /// </summary>
        public bool SearchAreaIsExpanded
        {
            get { return m_searchAreaIsExpanded; }
            set
            {
                SetProperty(ref m_searchAreaIsExpanded, value, () => SearchAreaIsExpanded);
            }
        }

        /// <summary>
        /// Gets the Search command that can be bound to the search button in
        /// the view.
        /// </summary>
        public ICommand SearchCommand { get; private set; }

        private void ExecuteSearchCommand(object param)
        {
            m_delayedSearch.Execute(SearchText);
        }
        internal void PerformSearch(string searchText)
        {
            try
            {
                // The search info is replaced even for empty text; only the message to other parts
                // is skipped.
                m_searchInfo = new FeatureTemplateSearchInfo(searchText);

                if (!string.IsNullOrEmpty(searchText))
                {
                    Mediator.NotifyColleagues("FeatureTraySearchTextSet", m_searchInfo);
                }

                // Open the search area to show the results
                SearchAreaIsExpanded = true;
                // SearchItems is read after the notification, and Length throws if it is null; the
                // empty catch swallows that and any other failure, leaving the flags unchanged.
                OnPropertyChanged(() => SearchItems);
                NoSearchItems = SearchItems.Length == 0;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Gets the search items collection.
        /// </summary>
        /// <value>The search items.</value>
        public FeatureTemplateViewModel[] SearchItems
        {
            get
            {
                if (m_searchInfo != null)
                {
                    return m_searchInfo.ViewModels;
                }
                // Null until the first search has run.
                return null;
            }
        }

        /// <summary>
        /// Gets the a value indicating whether the search is empty.
        /// </summary>
        /// <value>Is the search empty.</value>
        public bool NoSearchItems
        {
            get { return m_noSearchItems; }
            private set
            {
                SetProperty(ref m_noSearchItems, value, () => NoSearchItems);
            }
        }
    }
}
