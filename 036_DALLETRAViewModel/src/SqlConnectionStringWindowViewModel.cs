/*
 * Dialog for choosing a SQL connection string, with the option of first creating a new database
 * file. CreateNew switches the OK caption between Create and Okay, and it also changes the Proceed
 * rule. With CreateNew off, only a non-empty connection string is needed. With it on, Path must
 * also be an existing directory and FileName must be non-empty. On Proceed with CreateNew set, the
 * base class calls CreateDatabase, which hands the string, folder and file name to
 * SqlConfigurationHelper.Create.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.DataAccessConfiguration;
using DALLETRA.Common;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.SqlConnectionStringWindowViewModel")]
    internal sealed class SqlConnectionStringWindowViewModel : ConnectionStringWindowViewModelBase
    {
        private IFolderSelector m_folderSelector;

        private Boolean m_createNew;
        private String m_path;
        private String m_fileName;
        private String m_okButtonCaption;

        [ImportingConstructor]
        public SqlConnectionStringWindowViewModel
        (
            IViewAwareStatus  status,
            IMediator         mediator,
            IFolderSelector   folderSelector,
            IMessageBoxHelper helper,
            ILongOperationService service
        ) : base(status, mediator, helper, service)
        {
            ArgumentValidator.CheckForNullReference(folderSelector, "folderSelector");

            m_folderSelector = folderSelector;

            // The caption is set here because CreateNew starts false and its setter updates the
            // caption only on a change.
            this.SetOkButtonCaption();

            this.BrowseFoldersCommand = new MvvmCore.RelayCommand(this.BrowseForDatabaseFilePath);
        }

        protected override void ViewLoaded()
        {
            base.ViewLoaded();

            // Once the view has loaded, it is asked to give focus to the element known by the key
            // CSTB.
            this.OnFocusRequested ("CSTB");
        }

        public Boolean CreateNew
        {
            get
            {
                return (m_createNew);
            }

            set
            {
                Boolean condition =
                    SetProperty<Boolean>(ref m_createNew, value, () => CreateNew);

                // The caption follows CreateNew only when the value actually changes.
                if (condition)
                {
                    SetOkButtonCaption();
                }
            }
        }

        protected override Boolean CreateDatabaseOnProceed
        {
            get
            {
                return (CreateNew);
            }
        }

        public String Path
        {
            get
            {
                return (m_path);
            }

            set
            {
                Boolean condition =
                    SetProperty<String>(ref m_path, value, () => Path);

                // Path and FileName feed CanCreate, so WPF is told to re-query command enablement
                // whenever either of them changes.
                if (condition)
                {
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        public String FileName
        {
            get
            {
                return (m_fileName);
            }

            set
            {
                Boolean condition =
                    SetProperty<String>(ref m_fileName, value, () => FileName);

                if (condition)
                {
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        private void SetOkButtonCaption()
        {
            this.OkButtonCaption =
                this.CreateNew ? TextResources.ButtonText_Create : TextResources.ButtonText_Okay;
        }

        public String OkButtonCaption
        {
            get
            {
                return (m_okButtonCaption);
            }

            private set
            {
                SetProperty<String>(ref m_okButtonCaption, value, () => OkButtonCaption);
            }
        }

        public ICommand BrowseFoldersCommand
        {
            get;
            private set;
        }

        private void BrowseForDatabaseFilePath(Object param)
        {
            String folderPath;

            // The current Path is the folder dialog's starting point, and a false return leaves
            // Path unchanged.
            Boolean result = m_folderSelector.SelectFolder
            (
                this.Path, TextResources.SelectTargetDirectoryText, out folderPath
            );

            if (result)
            {
                this.Path = folderPath;

                // The setter raises a change only when the folder differs, so this explicit
                // notification refreshes bindings even when the same folder is chosen again.
                this.OnPropertyChanged(() => Path);
            }
        }

        /// <summary>
        /// For example, with CreateNew on, a connection string set and Path pointing to a missing
        /// folder, this returns false and Proceed stays disabled.
        /// </summary>
        protected override Boolean CanProceed(Object param = null)
        {
            if (!CreateNew)
            {
                return (CanSet());
            }

            return (CanCreate());
        }

        private Boolean CanCreate()
        {
            // Directory.Exists returns false for a null or empty Path, so an unset folder also
            // blocks creation.
            return
            (
                CanSet()                      &&
                System.IO.Directory.Exists(this.Path) &&
                !String.IsNullOrEmpty(this.FileName)
            );
        }

        private Boolean CanSet()
        {
            return (!String.IsNullOrEmpty(this.ConnectionString));
        }

        protected override DbCreationResult CreateDatabase()
        {
            return (SqlConfigurationHelper.Create(this.ConnectionString, this.Path, this.FileName));
        }
    }
}
