/*
 * Dialog view model for a Jet or ACE database connection. It works either by creating a new
 * database file or by accepting an existing connection string. SelectedIndex picks the mode: 0 is
 * create mode, and any other value is set mode. The mode decides the OK caption, which CanProceed
 * check applies, and whether the base class creates a database on proceed. CreateDatabase picks
 * the engine version from CreateJetDatabase and builds the file from Path and FileName.
 */
namespace DALLETRA.ViewModel
{
    using System.ComponentModel.Composition;
    using System.Windows.Input;
    using Cinch;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.DataAccessConfiguration;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.Services.Contracts;

    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.MsJetConnectionStringWindowViewModel")]
    internal sealed class MsJetConnectionStringWindowViewModel : ConnectionStringWindowViewModelBase
    {
        /// <summary>
        /// Defaults to true, which selects ACE12 in CreateDatabase; false selects Jet4.
        /// </summary>
        private bool m_createJetDatabase = true;

        private IFolderSelector m_folderSelector;

        private int m_selectedIndex;
        private string m_path;
        private string m_fileName;
        private string m_okButtonCaption;

        [ImportingConstructor]
        public MsJetConnectionStringWindowViewModel(
            IViewAwareStatus status,
            IMediator mediator,
            IFolderSelector folderSelector,
            IMessageBoxHelper helper,
            ILongOperationService service)
            : base(status, mediator, helper, service)
        {
            ArgumentValidator.CheckForNullReference(folderSelector, "folderSelector");

            m_folderSelector = folderSelector;

            // m_selectedIndex is still 0 here, so the caption starts as the Create text.
            SetOkButtonCaption();

            BrowseFoldersCommand = new RelayCommand(BrowseForDatabaseFilePath);
        }

        protected override void ViewLoaded()
        {
            base.ViewLoaded();

            // Puts keyboard focus in the path box once the view is loaded.
            this.OnFocusRequested("PathTB");
        }

        protected override void ConnectionStringSet()
        {
            base.ConnectionStringSet();

            // A connection string that is already set switches the dialog to set mode, which also
            // changes the OK caption.
            this.SelectedIndex = 1;
        }

        public bool CreateJetDatabase
        {
            get { return m_createJetDatabase; }
            set { this.SetProperty(ref m_createJetDatabase, value, () => this.CreateJetDatabase); }
        }

        public bool InCreateMode
        {
            get { return SelectedIndex == 0; }
        }

        protected override bool CreateDatabaseOnProceed
        {
            get
            {
                return InCreateMode;
            }
        }

        #region Data Binding

        public int SelectedIndex
        {
            get { return m_selectedIndex; }
            set
            {
                // Only a real change updates the caption; setting the same index again does
                // nothing.
                if (this.SetProperty(ref m_selectedIndex, value, () => this.SelectedIndex))
                {
                    SetOkButtonCaption();
                }
            }
        }

        public string Path
        {
            get { return m_path; }
            set
            {
                if (this.SetProperty(ref m_path, value, () => this.Path))
                {
                    // Ask WPF to re-query the commands so CanProceed is checked again against the
                    // new path.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public string FileName
        {
            get { return m_fileName; }
            set
            {
                if (this.SetProperty(ref m_fileName, value, () => this.FileName))
                {
                    // Same reason as for Path: CanCreate depends on the file name.
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private void SetOkButtonCaption()
        {
            OkButtonCaption = this.InCreateMode ? TextResources.ButtonText_Create : TextResources.ButtonText_Okay;
        }

        public string OkButtonCaption
        {
            get { return m_okButtonCaption; }
            private set
            {
                this.SetProperty(ref m_okButtonCaption, value, () => this.OkButtonCaption);
            }
        }

        public ICommand BrowseFoldersCommand { get; private set; }

        private void BrowseForDatabaseFilePath(object param)
        {
            string s;
            // The current Path is the starting folder; Path changes only when the selector reports
            // success through its return value.
            if (m_folderSelector.SelectFolder(Path, TextResources.SelectTargetDirectoryText, out s))
            {
                Path = s;
                this.OnPropertyChanged(() => this.Path);
            }
        }

        #endregion Data Binding

        protected override bool CanProceed(object param = null)
        {
            // In create mode the folder and file name are checked; otherwise only the connection
            // string is checked.
            return InCreateMode ? CanCreate() : CanSet();
        }

        private bool CanCreate()
        {
            // The folder must already exist on disk, and any non-empty file name is accepted.
            return System.IO.Directory.Exists(Path) && !string.IsNullOrEmpty(FileName);
        }

        private bool CanSet()
        {
            return !string.IsNullOrEmpty(ConnectionString);
        }

        protected override DbCreationResult CreateDatabase()
        {
            // The version is taken from the checkbox at the moment of creation, not when the box
            // was toggled.
            JetVersion jetVersion = CreateJetDatabase ? JetVersion.ACE12 : JetVersion.Jet4;
            return MsJetConfigurationHelper.Create(jetVersion, Path, FileName);
        }
    }
}
