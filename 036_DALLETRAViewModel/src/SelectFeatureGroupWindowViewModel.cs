using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Data;
using MEFedMVVM.ViewModelLocator;
using Cinch;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// The dialog in which the user picks the feature group to transfer features to. The caller
    /// sets <see cref="Candidates"/> before the dialog is shown and reads <see cref="Target"/> once
    /// it is confirmed.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.SelectFeatureGroupWindowViewModel")]
    public sealed class SelectFeatureGroupWindowViewModel : DialogViewModelBase
    {
        private FeatureGroupListItemViewModel[] m_candidates;
        private ICollectionView m_candidatesView;
        private FeatureGroupListItemViewModel m_target;

        [ImportingConstructor]
        public SelectFeatureGroupWindowViewModel(IViewAwareStatus status, IMediator mediator)
            : base(status, mediator)
        {
        }

        /// <summary>
        /// Gets or sets the groups offered; setting them clears the choice.
        /// </summary>
        public FeatureGroupListItemViewModel[] Candidates
        {
            get
            {
                return m_candidates;
            }
            set
            {
                if (SetProperty(ref m_candidates, value, () => Candidates))
                {
                    var viewSource = new CollectionViewSource { Source = value ?? new FeatureGroupListItemViewModel[0] };
                    viewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));
                    CandidatesView = viewSource.View;
                    Target = null;
                }
            }
        }

        /// <summary>
        /// Gets the candidates sorted by name.
        /// </summary>
        public ICollectionView CandidatesView
        {
            get { return m_candidatesView; }
            private set { SetProperty(ref m_candidatesView, value, () => CandidatesView); }
        }

        /// <summary>
        /// Gets or sets the chosen group.
        /// </summary>
        public FeatureGroupListItemViewModel Target
        {
            get { return m_target; }
            set { SetProperty(ref m_target, value, () => Target); }
        }

        /// <summary>
        /// The dialog can be confirmed once a group is chosen.
        /// </summary>
        protected override bool CanProceed(object param = null)
        {
            return Target != null;
        }
    }
}
