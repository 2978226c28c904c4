using System.Windows.Input;
using DALLETRA.MvvmCore;
using DALLETRA.Common;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Contains information needed to populate an element of the Recent Projects list.
    /// </summary>
    public sealed class RecentProjectViewModel : ViewModelBase
    {
        /// <summary>
        /// All three arguments are required. The open command is enabled according to the cached
        /// ProjectRunning message.
        /// </summary>
        public RecentProjectViewModel(ProjectInfo info, IRecentProjectsSource source, IMostRecentMessageCache cache)
        {
            ArgumentValidator.CheckForNullReference(info, "info");
            ArgumentValidator.CheckForNullReference(source, "source");
            ArgumentValidator.CheckForNullReference(cache, "cache");

            m_info = info;
            m_source = source;
            m_cache = cache;
            this.OpenCommand = new RelayCommand(p => Open(), CanOpen);
        }
        #region m_cache Implementation

        /// <summary>
        /// Opening is allowed when no ProjectRunning message has been cached yet. Otherwise it is
        /// allowed only when the last cached value is false.
        /// </summary>
        private bool CanOpen(object para)
        {
            bool projectRunning;

            if (!m_cache.GetMostRecentMessage("ProjectRunning", out projectRunning))
            {
                return true;
            }

            return !projectRunning;
        }

        #endregion
        #region task-oriented public...

        public ICommand OpenCommand
        {
            get;
            private set;
        }

        #endregion

        #region public...

        /// <summary>
        /// This is the name of the project file e.g. Project.xml
        /// </summary>
        public string FileName
        {
            get
            {
                return m_info.FileName;
            }
        }

        /// <summary>
        /// This is the name of the project file with its directory e.g. C:\Projects\Project.xml
        /// </summary>
        public string FullPath
        {
            get
            {
                return m_info.FullPath;
            }
        }

        /// <summary>
        /// The position of the project in relation to the other projects in the recent list. e.g. the first project has Position 1.
        /// </summary>
        public int Position
        {
            get
            {
                // Converts the source's index to the one-based value shown, so index 0 becomes
                // Position 1.
                return m_source.GetPosition(m_info) + 1;
            }
        }

        #endregion

        #region private methods...

        private void Open()
        {
            m_source.Open(m_info);
        }

        #endregion

        private ProjectInfo m_info;
        private IRecentProjectsSource m_source;
        private IMostRecentMessageCache m_cache;
    }
}
