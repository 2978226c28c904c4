/*
 * Shows log files from an ILogFileProvider as a tree of directories, each holding its non-empty
 * files, sorted by directory path. The tree is built lazily from the provider on first access and
 * is then kept in sync in place: each Changed event is moved to the dispatcher thread captured at
 * construction, and the fresh listing is diffed against the existing directory and file view
 * models. Invoking a file passes its path to the presenter and clears its Updated flag. The view
 * model answers the "ShowLogFileListing" mediator message and drops its provider subscription when
 * discarded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TypeConversion;
using DALLETRA.ViewModel.FileSystem;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// NonShared gives each importer its own instance, so every one subscribes to the provider
    /// separately.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.LogFileListingViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class LogFileListingViewModel : WorkspaceViewModelBase
    {
        /// <summary>
        /// Dispatcher of the constructing thread, which Provider_Changed uses to run collection
        /// updates on that thread.
        /// </summary>
        Dispatcher m_dispatcher;
        ILogFileProvider m_provider;
        IFileContentPresenter m_presenter;
        /// <summary>
        /// Created and filled once by GetSource; UpdateCollection then changes it in place so the
        /// bound view keeps the same source.
        /// </summary>
        ObservableCollection<DirectoryViewModel> m_directories;
        /// <summary>
        /// Built on the first DirectoriesView read and reused afterwards.
        /// </summary>
        ICollectionView m_view;
        IGridViewColumnDescriptor[] m_columnSource;

        #region Constructors

        [ImportingConstructor]
        public LogFileListingViewModel(
              IMediator mediator
            , ILogFileProvider provider
            , IFileContentPresenter presenter)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(provider, "provider");
            ArgumentValidator.CheckForNullReference(presenter, "presenter");

            this.m_provider = provider;
            this.m_presenter = presenter;
            // CurrentDispatcher belongs to the calling thread, so the instance must be built on
            // the thread that owns the bound UI for the marshalling to target it.
            this.m_dispatcher = Dispatcher.CurrentDispatcher;

            // Removed again in OnDiscarding; until then the provider holds a reference to this
            // instance and keeps driving updates.
            provider.Changed += this.Provider_Changed;

            this.Title = Resources.TextResources.Title_LogFileListing;
        }

        #endregion // Constructors

        #region MediatorMessage Acquisition (override)

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            registrar.Add<object>("ShowLogFileListing", this.Show);
        }

        #endregion // MediatorMessage Acquisition (override)

        #region Event Handling

        /// <summary>
        /// May be raised on any thread. Off the dispatcher thread it re-queues itself at DataBind
        /// priority with the same sender and event args, and the queued call then takes the first
        /// branch.
        /// </summary>
        private void Provider_Changed(object sender, EventArgs e)
        {
            if (this.m_dispatcher.CheckAccess())
            {
                // The listing is read when the handler runs, not when the event was raised, so a
                // queued call works on the latest state.
                DirectoryListing[] currentListings = m_provider.GetLogFiles();
                this.UpdateCollection(currentListings);
            }
            else
            {
                this.m_dispatcher.BeginInvoke(
                    DispatcherPriority.DataBind,
                    new EventHandler(this.Provider_Changed),
                    sender,
                    new object[] { e });
            }
        }

        #endregion // Event Handling

        #region DirectoriesView

        /// <summary>
        /// The first read wraps GetSource in a CollectionViewSource sorted ascending on the
        /// FullPath property; later reads return that same view.
        /// </summary>
        public ICollectionView DirectoriesView
        {
            get
            {
                if (this.m_view == null)
                {
                    CollectionViewSource viewSource = new CollectionViewSource();
                    viewSource.Source = this.GetSource();
                    viewSource.SortDescriptions.Add(
                        new SortDescription("FullPath", ListSortDirection.Ascending));

                    this.m_view = viewSource.View;
                }

                return this.m_view;
            }
        }

        /// <summary>
        /// Fills from the provider only when the collection is still null; later calls return the
        /// existing collection without querying the provider again.
        /// </summary>
        private ObservableCollection<DirectoryViewModel> GetSource()
        {
            if (this.m_directories == null)
            {
                this.m_directories = new ObservableCollection<DirectoryViewModel>();

                DirectoryListing[] listings = m_provider.GetLogFiles();
                foreach (DirectoryListing l in listings)
                {
                    DirectoryViewModel dvm = this.CreateDirectoryViewModel(l);
                    this.m_directories.Add(dvm);
                }
            }

            return this.m_directories;
        }

        /// <summary>
        /// Builds one directory node. Files that CreateFileViewModel rejects are left out, and the
        /// node starts expanded only when at least one file made it in.
        /// </summary>
        private DirectoryViewModel CreateDirectoryViewModel(DirectoryListing listing)
        {
            String directoryPath = listing.DirectoryPath;

            DirectoryViewModel viewModel = new DirectoryViewModel(directoryPath);

            foreach (String filePath in listing.FilePaths)
            {
                FileViewModel fvm = this.CreateFileViewModel(filePath, viewModel);
                if (fvm != null)
                    viewModel.Children.Add(fvm);
            }

            if (viewModel.HasChildren)
                viewModel.IsExpanded = true;

            return viewModel;
        }

        /// <summary>
        /// Returns null when the file is missing or empty, or when FileInfo throws, for example on
        /// a malformed path; the empty catch turns every such exception into "no entry".
        /// </summary>
        private FileViewModel CreateFileViewModel(String filePath, DirectoryViewModel parent)
        {
            FileViewModel viewModel = null;

            try
            {
                FileInfo info = new FileInfo(filePath);
                if (info.Exists && info.Length > 0)
                {
                    viewModel = new FileViewModel(filePath, info.LastWriteTime, info.Length, parent);
                    viewModel.InvokeAction = vm => this.ActionViewModel(vm);
                }
            }
            catch { }

            return viewModel;
        }

        /// <summary>
        /// Handles only FileViewModel; any other entity type does nothing. Clearing Updated after
        /// showing drops the changed marker that CorrelateFiles sets on newly seen files.
        /// </summary>
        private void ActionViewModel(FileSystemEntityViewModel viewModel)
        {
            if (viewModel is FileViewModel)
            {
                FileViewModel fvm = viewModel as FileViewModel;
                string filePath = fvm.FullPath;

                this.m_presenter.Show(filePath);

                fvm.Updated = false;
            }
        }

        /// <summary>
        /// Refreshes the date and size of a file that is still listed. If the file has vanished,
        /// reading Length throws before Update runs, so the view model keeps its old values.
        /// </summary>
        private static void Update(FileViewModel viewModel)
        {
            string filePath = viewModel.FullPath;
            try
            {
                FileInfo info = new FileInfo(filePath);
                viewModel.Update(info.LastWriteTime, info.Length);
            }
            catch { }
        }

        #endregion // DirectoriesView

        #region ColumnSource

        public IGridViewColumnDescriptor[] ColumnSource
        {
            // Built on the first read and cached in m_columnSource.
            get { return this.m_columnSource ?? (this.m_columnSource = this.CreateColumnSource()); }
        }

        private IGridViewColumnDescriptor[] CreateColumnSource()
        {
            // Three columns: name 400, last modified 130 and size 70 wide, each rendered by the
            // data template named in CellTemplateName.
            return new GridViewColumnDescriptor[]
            {                
                new GridViewColumnDescriptor
                {
                    Header = Resources.TextResources.ColHeader_Name,
                    CellTemplateName = "FileSystemEntityNameDataTemplate",
                    Width = 400.0
                },
                new GridViewColumnDescriptor
                {
                    Header = Resources.TextResources.ColHeader_LastModified,
                    CellTemplateName = "FileSystemEntityLastModifiedDataTemplate",
                    Width = 130.0
                },
                new GridViewColumnDescriptor
                {
                    Header = Resources.TextResources.ColHeader_Size,
                    CellTemplateName = "FileSystemEntitySizeDataTemplate",
                    Width = 70.0
                },
            };
        }

        #endregion // ColumnSource

        #region Private Helpers

        /// <summary>
        /// Diffs the new listing against the current tree. Example: tree {A, B} and listing {B, C}
        /// removes A, correlates B's files, creates C and adds it, then refreshes the views.
        /// </summary>
        private void UpdateCollection(DirectoryListing[] currentListings)
        {
            ObservableCollection<DirectoryViewModel> collection = this.GetSource();
            // The snapshot lets the loop remove from the collection without changing the sequence
            // it is enumerating.
            DirectoryViewModel[] viewModels = collection.ToArray();

            foreach (DirectoryViewModel viewModel in viewModels)
            {
                int idx = GetIndexOfMatchingListing(currentListings, viewModel);
                if (idx == -1)
                {
                    collection.Remove(viewModel);
                    continue;
                }

                DirectoryListing listing = currentListings[idx];
                this.CorrelateFiles(listing, viewModel);
            }

            foreach (var l in currentListings)
            {
                // Checked against the snapshot, so only directories that were not in the tree
                // before this update are created.
                if (viewModels.FirstOrDefault(vm => vm.FullPath == l.DirectoryPath) == null)
                {
                    DirectoryViewModel newVm = this.CreateDirectoryViewModel(l);
                    collection.Add(newVm);
                }
            }

            // Re-evaluates the top view and every directory's child view after the in-place edits.
            this.RefreshHierarchy();
        }

        private void RefreshHierarchy()
        {
            this.DirectoriesView.Refresh();

            foreach (var dvm in this.GetSource())
                dvm.RefreshChildrenView();
        }

        /// <summary>
        /// Linear scan with exact, case-sensitive string equality on the path; returns the first
        /// match or -1.
        /// </summary>
        private static int GetIndexOfMatchingListing(DirectoryListing[] listings, DirectoryViewModel vm)
        {
            for (int i = 0; i < listings.Length; i++)
            {
                if (listings[i].DirectoryPath == vm.FullPath)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Snapshots the children as FileViewModel, so any other child type makes Cast throw.
        /// Example: children {a, b} and listing {b, c}: b is refreshed, c is added marked Updated,
        /// a is removed. A new path that is empty or missing is skipped now and retried on a later
        /// change.
        /// </summary>
        private void CorrelateFiles(DirectoryListing listing, DirectoryViewModel vm)
        {
            FileViewModel[] viewModels = vm.Children.Cast<FileViewModel>().ToArray();

            foreach (String filePath in listing.FilePaths)
            {
                FileViewModel fileVm = viewModels.FirstOrDefault(f => f.FullPath == filePath);
                if (fileVm == null)
                {
                    fileVm = this.CreateFileViewModel(filePath, vm);
                    if (fileVm != null)
                    {
                        // Marks files that appeared after the tree was built; ActionViewModel
                        // clears the flag when the file is opened.
                        fileVm.Updated = true;
                        vm.Children.Add(fileVm);
                    }
                }
                else
                {
                    Update(fileVm);
                }
            }

            // Iterates the snapshot, so removing from Children inside the loop is allowed.
            foreach (FileViewModel fileVm in viewModels)
            {
                if (!listing.FilePaths.Contains(fileVm.FullPath))
                    vm.Children.Remove(fileVm);
            }
        }

        #endregion // Private Helpers
        #region WorkspaceViewModelBase Overrides

        /// <summary>
        /// Undoes the subscription made in the constructor so the provider no longer calls into a
        /// discarded view model.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            this.m_provider.Changed -= this.Provider_Changed;
        }

        #endregion // WorkspaceViewModelBase Overrides
    }
}
