/*
 * Groups feature templates under one category name and ranks them for the feature tray search.
 * When the mediator broadcasts "FeatureTraySearchTextSet", each category scores every template it
 * holds against the search regex and adds each template with its score to the shared search info,
 * so results from all categories gather in one object. Templates enter only through
 * AddFeatureTemplate. The view reads them through FeatureTemplates, sorted by GetSortDescriptions,
 * and expands or collapses the category through the toggle command.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Data;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using System.Windows.Input;
using Cinch;

namespace DALLETRA.ViewModel
{
    public class FeatureTemplateCategoryViewModel : MediatorViewModel
    {
        #region Fields

        bool m_isExpanded;
        ICommand m_toggleExpandCollapseCommand;
        /// <summary>
        /// Backing store for the templates; Collection exposes it to subclasses and
        /// FeatureTemplates wraps it in a sorted view.
        /// </summary>
        DispatchingObservableCollection<FeatureTemplateViewModel> m_featureTemplates =
            new DispatchingObservableCollection<FeatureTemplateViewModel>();

        #endregion


        #region Constructors

        public FeatureTemplateCategoryViewModel(
            string categoryName,
            IMediator mediator)
            : base(mediator)
        {
            // A null category name is rejected here, before any state is set.
            ArgumentValidator.CheckForNullString(categoryName, "categoryName");
            CategoryName = categoryName;
            CreateToggleExpandCollapseCommand();
        }

        #endregion


        #region MediatorViewModel Overridden Methods

        protected override void AcquireMediatorMessageHandlerInfo(
            MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // Every category registers for the same message, so one change of search text makes
            // all live categories add their scores to the same info object.
            registrar.Add<FeatureTemplateSearchInfo>(
                "FeatureTraySearchTextSet", ScoreAndAddMatches);
        }

        void ScoreAndAddMatches(FeatureTemplateSearchInfo info)
        {
            Regex regex = info.SearchRegex;

            // Each category-name match is worth 2, and that amount is added to every template in
            // the category, so a category hit lifts all its templates equally.
            int countScore = regex.Matches(CategoryName).Count * 2;

            foreach (FeatureTemplateViewModel vm in m_featureTemplates)
            {
                int vmScore = countScore + GetViewModelSearchScore(vm, info.SearchRegex);
                info.Add(vm, vmScore);
            }
        }

        int GetViewModelSearchScore(
            FeatureTemplateViewModel viewModel,
            Regex searchRegex)
        {
            // Weights are 10 per template-name match, 4 per tag match and 1 per description match.
            // Example: one category-name match (2), one name match (10), two tag matches (8) and
            // one description match (1) give 21.
            int countScore = searchRegex.Matches(viewModel.TemplateName).Count * 10;

            string[] tags = viewModel.Tags;
            if (tags != null)
            {
                // Tags are joined with spaces so a single regex pass counts matches across all of
                // them; a null tag array adds nothing.
                string joinTags = string.Join(" ", tags);
                countScore += searchRegex.Matches(joinTags).Count * 4;
            }

            countScore += searchRegex.Matches(viewModel.Description).Count;

            return countScore;
        }

        #endregion


        #region Public Properties

        public virtual int PrimarySortOrder
        {
            // Base categories report 1; the property is virtual so subclasses can return another
            // value.
            get { return 1; }
        }

        public string CategoryName
        {
            get;
            private set;
        }

        protected Collection<FeatureTemplateViewModel> Collection
        {
            get { return m_featureTemplates; }
        }

        public ICollectionView FeatureTemplates
        {
            get
            {
                // Each read builds a new CollectionViewSource over the same collection, so every
                // caller gets its own sorted view while sharing the items.
                CollectionViewSource itemCollectionViewSource =
                    new CollectionViewSource();
                itemCollectionViewSource.Source = m_featureTemplates;

                foreach (SortDescription description in GetSortDescriptions())
                {
                    itemCollectionViewSource.SortDescriptions.Add(description);
                }

                return itemCollectionViewSource.View;
            }
        }

        /// <summary>
        /// The default sort is ascending TemplateName; an override replaces the whole sequence.
        /// </summary>
        protected virtual IEnumerable<SortDescription> GetSortDescriptions()
        {
            yield return new SortDescription(
                "TemplateName",
                ListSortDirection.Ascending);
        }

        #endregion // Public Properties


        #region Internal Methods

        internal void AddFeatureTemplate(FeatureTemplateViewModel viewModel)
        {
            // Null view models are ignored rather than stored.
            if (viewModel != null)
            {
                m_featureTemplates.Add(viewModel);
            }
        }

        #endregion // Internal Methods

        #region IsExpanded

        public bool IsExpanded
        {
            get { return m_isExpanded; }
            set
            {
                m_isExpanded = value;
                // Change notification is raised on every set, even when the value is unchanged.
                OnPropertyChanged(() => IsExpanded);
            }
        }

        void CreateToggleExpandCollapseCommand()
        {
            // The command ignores its argument and flips IsExpanded, which raises the change
            // notification for the view.
            ToggleExpandCollapseCommand =
                new SimpleCommand<object, EventToCommandArgs>(x => IsExpanded = !IsExpanded);
        }

        public ICommand ToggleExpandCollapseCommand
        {
            get { return m_toggleExpandCollapseCommand; }
            private set { m_toggleExpandCollapseCommand = value; }
        }

        #endregion

    }
}
