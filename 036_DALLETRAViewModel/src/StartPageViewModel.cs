using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Represents the view model of a start page that can be displayed inside integrated
    /// applications.
    /// </summary>
    public class StartPageViewModel : WorkspaceViewModelBase
    {
        //===============================================================================================
        // Fields
        //===============================================================================================

        private IProjectCreator m_creator;
        private IProjectOpener m_opener;
        private IRecentProjectsSource m_source;
        private IBaseSettingsStore m_settingsStore;
        private IMostRecentMessageCache m_cache;

        private int m_recentlyAccessedProjectCount;
        private RecentProjectViewModel[] m_recentlyAccessedProjects;
        private bool m_projectIsRunning;

        //===============================================================================================
        // Constructors
        //===============================================================================================

        /// <summary>
        /// Initializes a new instance of the <see cref="StartPageViewModel"/> class.
        /// </summary>
        /// <param name="mediator">The mediator through which to communicate to other view models.</param>
        /// <param name="creator">The service that initiates the creation of projects.</param>
        /// <param name="opener">The service that initiates the openning of projects.</param>
        /// <param name="source">The service providing information on recently accessed projects.</param>
        /// <param name="settingsStore">The service where the settings of the application are stored.</param>
        /// <param name="cache">
        /// A service that provides the last message received for each key in the message broker.
        /// </param>
        /// <exception cref="T:System.ArgumentNullException">
        /// Thrown if <b>mediator</b>, <b>creator</b>, <b>opener</b>, <b>source</b> or <b>settingsStore</b> are is <c>null</c>.
        /// </exception>
        public StartPageViewModel(IMediator mediator, IProjectCreator creator, IProjectOpener opener, IRecentProjectsSource source, IBaseSettingsStore settingsStore,
            IMostRecentMessageCache cache)
            :base(mediator)
        {
            // The mediator goes to the base and the cache is stored without a check; a null cache
            // is only passed on to each recent project view model.
            ArgumentValidator.CheckForNullReference(creator, "creator");
            ArgumentValidator.CheckForNullReference(opener, "opener");
            ArgumentValidator.CheckForNullReference(source, "source");
            ArgumentValidator.CheckForNullReference(settingsStore, "settingsStore");

            //Store services
            m_creator = creator;
            m_opener = opener;
            m_source = source;
            m_settingsStore = settingsStore;
            m_cache = cache;

            Title = TextResources.Title_StartPage;

            // Commands are created before the project list is filled, so they exist before any
            // view can bind to them.
            CreateCommands();

            // The count must be read before the list is fetched, since the fetch uses it as its
            // limit.
            SetRecentlyAccessedProjectCount();

            // These subscriptions keep this page alive through the services; OnDiscarding removes
            // them.
            source.RecentProjectsChanged += RecentProjectsSource_RecentProjectsChanged;
            settingsStore.ValueChanged += BaseSettingsStore_ValueChanged;
        }

        //===============================================================================================
        // Methods
        //===============================================================================================

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            // The running state arrives only via this message, so until the first one arrives the
            // commands count as enabled.
            registrar.Add<bool>("ProjectRunning", SetProjectIsRunning);
        }

        private void CreateCommands()
        {
            OpenProjectCommand = new RelayCommand(ExecuteOpenProjectCommand, CanExecuteCommand);
            CreateProjectCommand = new RelayCommand(ExecuteCreateProjectCommand, CanExecuteCommand);
        }

        /// <summary>
        /// Gets the command for opening a project.
        /// </summary>
        public ICommand OpenProjectCommand { get; private set; }
        
        /// <summary>
        /// Gets the command for creating a project.
        /// </summary>
        public ICommand CreateProjectCommand { get; private set; }

        private void RecentProjectsSource_RecentProjectsChanged(object sender, EventArgs e)
        {
            UpdateRecentlyAccessedProjects();
        }

        private void BaseSettingsStore_ValueChanged(object sender, EventArgs<string> args)
        {
            string key = args.Data;
            // Only the recent project count setting matters here; changes to other keys are
            // ignored.
            switch (key)
            {
                case "NumberOfRecentlyAccessedProjects":
                    SetRecentlyAccessedProjectCount();
                    break;
            }
        }

        private void SetRecentlyAccessedProjectCount()
        {
            // A changed count refetches the list straight away, so the page shows the new length
            // without waiting for the recent projects to change.
            m_recentlyAccessedProjectCount = m_settingsStore.GetValue<int>("NumberOfRecentlyAccessedProjects");
            UpdateRecentlyAccessedProjects();
        }

        private void UpdateRecentlyAccessedProjects()
        {
            // The array is replaced whole, never changed in place, so the property change tells
            // bindings to rebuild the list.
            RecentlyAccessedProjects = CreateRecentProjectViewModels(m_source.Fetch(m_recentlyAccessedProjectCount));
        }

        /// <summary>
        /// Gets the recently accessed projects.
        /// </summary>
        /// <value>The recently accessed projects.</value>
        public RecentProjectViewModel[] RecentlyAccessedProjects
        {
            get
            {
                return m_recentlyAccessedProjects;
            }
            private set
            {
                SetProperty(ref m_recentlyAccessedProjects, value, () => RecentlyAccessedProjects);
            }
        }

        private RecentProjectViewModel[] CreateRecentProjectViewModels(ProjectInfo[] infos)
        {
            return infos
                .Select(pi => new RecentProjectViewModel(pi, m_source, m_cache))
                .ToArray();
        }
        
        //===============================================================================================
        // Command Methods
        //===============================================================================================

        private void SetProjectIsRunning(bool isRunning)
        {
            // Only the flag is stored; the commands' enabled state is re-queried whenever the
            // command manager asks next.
            m_projectIsRunning = isRunning;
        }

        /// <summary>
        /// The basic method for determining whether the commands belonging to the start page can execute
        /// </summary>
        /// <param name="param">Redundant in this case</param>
        /// <returns>
        /// 	<c>true</c> if this instance can execute the specified param; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteCommand(object param)
        {
            return !m_projectIsRunning;
        }

        /// <summary>
        /// Executes the open project command.
        /// </summary>
        private void ExecuteOpenProjectCommand(object param)
        {
            m_opener.OpenProject();
        }

        /// <summary>
        /// Executes the create project command.
        /// </summary>
        /// <param name="param">Redundant in this case</param>
        private void ExecuteCreateProjectCommand(object param)
        {
            m_creator.CreateProject();
        }

        /// <summary>
        /// Detaching from the long-lived services here stops them from calling into a discarded
        /// page.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();

            m_source.RecentProjectsChanged -= RecentProjectsSource_RecentProjectsChanged;
            m_settingsStore.ValueChanged -= BaseSettingsStore_ValueChanged;
        }
    }
}
