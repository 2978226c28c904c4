using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using Cinch;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// The Tools, Options dialog: the user settings that the editor reads. The values are read
    /// from the settings store when the dialog opens and written back only when the user proceeds;
    /// the store then tells its readers.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.UserSettingsWindowViewModel")]
    public sealed class UserSettingsWindowViewModel : DialogViewModelBase
    {
        #region Fields

        /// <summary>
        /// The fields are the dialog's working copy. Setters change only them, so closing without
        /// Proceed leaves the store untouched.
        /// </summary>
        private IBaseSettingsStore m_store;
        private int m_numberOfUndoableActions;
        private int m_numberOfRecentlyAccessedProjects;
        private bool m_allowNonGuaranteedTransmissionConnections;
        private bool m_automaticallyRerouteOccludedConnections;
        private bool m_createMultithreadedSocketsByDefault;
        private bool m_showGrid;
        private double m_maximumGridCellSize;
        private double m_gridLineWeight;
        private string m_gridLineColour;
        private VisualRank m_featureGroupContentVisualRank;
        private bool m_showScrollBars;
        private bool m_glidePanAndZoomOperations;

        #endregion

        #region Constructor

        [ImportingConstructor]
        public UserSettingsWindowViewModel(IViewAwareStatus status, IMediator mediator, IBaseSettingsStore store)
            : base(status, mediator)
        {
            ArgumentValidator.CheckForNullReference(store, "store");

            m_store = store;
            // Each key must be read here with the same type it is written with in Proceed. A new
            // setting needs a field, a read here and a write there.
            m_numberOfUndoableActions = store.GetValue<int>(UserSettingKeys.NumberOfUndoableActions);
            m_numberOfRecentlyAccessedProjects = store.GetValue<int>(UserSettingKeys.NumberOfRecentlyAccessedProjects);
            m_allowNonGuaranteedTransmissionConnections = store.GetValue<bool>(UserSettingKeys.AllowNonGuaranteedTransmissionConnections);
            m_automaticallyRerouteOccludedConnections = store.GetValue<bool>(UserSettingKeys.AutomaticallyRerouteOccludedConnections);
            m_createMultithreadedSocketsByDefault = store.GetValue<bool>(UserSettingKeys.CreateMultithreadedSocketsByDefault);
            m_showGrid = store.GetValue<bool>(UserSettingKeys.ShowGrid);
            m_maximumGridCellSize = store.GetValue<double>(UserSettingKeys.MaximumGridCellSize);
            m_gridLineWeight = store.GetValue<double>(UserSettingKeys.GridLineWeight);
            m_gridLineColour = store.GetValue<string>(UserSettingKeys.GridLineColour);
            m_featureGroupContentVisualRank = store.GetValue<VisualRank>(UserSettingKeys.FeatureGroupContentVisualRank);
            m_showScrollBars = store.GetValue<bool>(UserSettingKeys.ShowScrollBars);
            m_glidePanAndZoomOperations = store.GetValue<bool>(UserSettingKeys.GlidePanAndZoomOperations);
        }

        #endregion

        #region General

        public int NumberOfUndoableActions
        {
            get { return m_numberOfUndoableActions; }
            set { SetProperty(ref m_numberOfUndoableActions, value, () => NumberOfUndoableActions); }
        }

        public int NumberOfRecentlyAccessedProjects
        {
            get { return m_numberOfRecentlyAccessedProjects; }
            set { SetProperty(ref m_numberOfRecentlyAccessedProjects, value, () => NumberOfRecentlyAccessedProjects); }
        }

        public bool AllowNonGuaranteedTransmissionConnections
        {
            get { return m_allowNonGuaranteedTransmissionConnections; }
            set { SetProperty(ref m_allowNonGuaranteedTransmissionConnections, value, () => AllowNonGuaranteedTransmissionConnections); }
        }

        public bool AutomaticallyRerouteOccludedConnections
        {
            get { return m_automaticallyRerouteOccludedConnections; }
            set { SetProperty(ref m_automaticallyRerouteOccludedConnections, value, () => AutomaticallyRerouteOccludedConnections); }
        }

        public bool CreateMultithreadedSocketsByDefault
        {
            get { return m_createMultithreadedSocketsByDefault; }
            set { SetProperty(ref m_createMultithreadedSocketsByDefault, value, () => CreateMultithreadedSocketsByDefault); }
        }

        #endregion

        #region Grid

        public bool ShowGrid
        {
            get { return m_showGrid; }
            set { SetProperty(ref m_showGrid, value, () => ShowGrid); }
        }

        public double MaximumGridCellSize
        {
            get { return m_maximumGridCellSize; }
            set { SetProperty(ref m_maximumGridCellSize, value, () => MaximumGridCellSize); }
        }

        public double GridLineWeight
        {
            get { return m_gridLineWeight; }
            set { SetProperty(ref m_gridLineWeight, value, () => GridLineWeight); }
        }

        public string GridLineColour
        {
            get { return m_gridLineColour; }
            set { SetProperty(ref m_gridLineColour, value, () => GridLineColour); }
        }

        #endregion

        #region View

        public VisualRank FeatureGroupContentVisualRank
        {
            get { return m_featureGroupContentVisualRank; }
            set { SetProperty(ref m_featureGroupContentVisualRank, value, () => FeatureGroupContentVisualRank); }
        }

        public bool ShowScrollBars
        {
            get { return m_showScrollBars; }
            set { SetProperty(ref m_showScrollBars, value, () => ShowScrollBars); }
        }

        public bool GlidePanAndZoomOperations
        {
            get { return m_glidePanAndZoomOperations; }
            set { SetProperty(ref m_glidePanAndZoomOperations, value, () => GlidePanAndZoomOperations); }
        }

        #endregion

        #region Proceed

        /// <summary>
        /// Writes every value back to the store and closes the dialog.
        /// </summary>
        protected override void Proceed(object param = null)
        {
            // All twelve values are written, changed or not.
            var store = m_store;
            store.SetValue(UserSettingKeys.NumberOfUndoableActions, NumberOfUndoableActions);
            store.SetValue(UserSettingKeys.NumberOfRecentlyAccessedProjects, NumberOfRecentlyAccessedProjects);
            store.SetValue(UserSettingKeys.AllowNonGuaranteedTransmissionConnections, AllowNonGuaranteedTransmissionConnections);
            store.SetValue(UserSettingKeys.AutomaticallyRerouteOccludedConnections, AutomaticallyRerouteOccludedConnections);
            store.SetValue(UserSettingKeys.CreateMultithreadedSocketsByDefault, CreateMultithreadedSocketsByDefault);
            store.SetValue(UserSettingKeys.ShowGrid, ShowGrid);
            store.SetValue(UserSettingKeys.MaximumGridCellSize, MaximumGridCellSize);
            store.SetValue(UserSettingKeys.GridLineWeight, GridLineWeight);
            store.SetValue(UserSettingKeys.GridLineColour, GridLineColour);
            store.SetValue(UserSettingKeys.FeatureGroupContentVisualRank, FeatureGroupContentVisualRank);
            store.SetValue(UserSettingKeys.ShowScrollBars, ShowScrollBars);
            store.SetValue(UserSettingKeys.GlidePanAndZoomOperations, GlidePanAndZoomOperations);
            // The dialog closes only after every value is stored. An exception from SetValue
            // leaves it open with the earlier keys already written.
            base.Proceed(param);
        }

        #endregion
    }
}
