using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;
using System.IO;
using DALLETRA.TransformFramework.Server;



namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Provides an interface to the available log files. 
    /// </summary>
    /// <remarks>
    /// The log file provider is itself provided as a MEF export.
    /// Therefore, a caller can obtain an ILogFileProvider object 
    /// by declaring a field of that type in its export and 
    /// declaring an interface to be injected whose type is ILogFileProvider. 
    /// MEF will arrange that the field will be supplied
    /// with an ILogFileProvider object automatically.
    /// </remarks>
    [ExportService(ServiceType.Both, typeof(ILogFileProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    sealed class LogFileProvider : Discardable, ILogFileProvider
    {
        /// <summary>
        /// An object detailing the log files that match 
        /// the input used to obtain the source. 
        /// </summary>
        DirectoryListing[] m_logFiles;

        /// <summary>
        /// A collection of file system watchers monitoring 
        /// the current directories containing the matching log files. 
        /// </summary>
        Dictionary<string, FileSystemWatcher> m_watchers;

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public LogFileProvider()
        {
            // The listing is read once here; after that it is refreshed only by watcher events.
            m_logFiles = LabHelper.GetLogFiles();

            // Only directories that hold a log file at construction are watched. A directory that
            // appears later gets no watcher.
            CreateWatchers(
                m_logFiles.Select(l => l.DirectoryPath)
            );
        }

        /// <summary>
        /// Initializes the file system watchers dictionary 
        /// contained in this instance. 
        /// </summary>
        /// <param name="dirPaths">
        /// A collection of path strings used to create the watchers. 
        /// </param>
        void CreateWatchers(IEnumerable<string> dirPaths)
        {
            m_watchers = new Dictionary<string, FileSystemWatcher>();

            FileSystemWatcher w;

            // If a watcher cannot be created for a directory, that directory is skipped and gets
            // no dictionary entry. Changes there then never refresh the listing.
            foreach (string dirPath in dirPaths)
            {
                try
                {
                    w = new FileSystemWatcher(dirPath);
                    w.Created += new FileSystemEventHandler(Watcher_Changed);
                    w.Changed += new FileSystemEventHandler(Watcher_Changed);
                    w.Renamed += new RenamedEventHandler(Watcher_Changed);
                    w.Deleted += new FileSystemEventHandler(Watcher_Changed);
                    // File name, last write and size cover creating, renaming, deleting and
                    // appending to log files.
                    w.NotifyFilter = NotifyFilters.FileName 
                                   | NotifyFilters.LastWrite 
                                   | NotifyFilters.Size;
                    w.IncludeSubdirectories = false;
                    // Events are enabled last, so no event can reach the handler before the
                    // handlers and the filter are set.
                    w.EnableRaisingEvents = true;
                    m_watchers[dirPath] = w;
                }
                catch
                {
                    // OK. This can happen when multiple users
                    // or processes are running on the computer.
                }
            }
        }

        /// <summary>
        /// An event handler executed when a relevant, watched
        /// file is changed or added. 
        /// </summary>
        private void Watcher_Changed(object sender, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises events on thread-pool threads, so Changed subscribers run
            // off the UI thread. The whole listing is rebuilt, not only the directory that
            // changed.
            DirectoryListing[] listing = LabHelper.GetLogFiles();
            m_logFiles = listing;
            OnChanged();
        }

        #region ILogFileProvider implementation

        /// <inheritdoc />
        public DirectoryListing[] GetLogFiles()
        {
            return m_logFiles;
        }

        /// <inheritdoc />
        public event EventHandler Changed;

        /// <summary>
        /// Fires the Changed event to all event subscribers. 
        /// </summary>
        private void OnChanged()
        {
            // Copying to a local means an unsubscribe between the null check and the call cannot
            // cause a null invocation.
            EventHandler handler = Changed;
            
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Discardable implementation

        /// <inheritdoc />
        protected override void OnDiscarding()
        {
            foreach (FileSystemWatcher w in m_watchers.Values)
            {
                DisposeWatcher(w);
            }
        }

        /// <summary>
        /// Properly disposes of a file system watcher instance.
        /// </summary>
        /// <param name="w">
        /// The system file watcher to be disposed of.
        /// </param>
        void DisposeWatcher(FileSystemWatcher w)
        {
            // Events are stopped before the handlers are detached and the watcher is disposed, so
            // no handler runs during teardown.
            w.EnableRaisingEvents = false;

            w.Created -= Watcher_Changed;
            w.Created -= Watcher_Changed;
            w.Renamed -= Watcher_Changed;
            w.Deleted -= Watcher_Changed;

            w.Dispose();
        }

        #endregion
    }
}
