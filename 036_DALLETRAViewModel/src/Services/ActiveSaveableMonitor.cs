/*
 * Works out what a Save would act on and whether saving is allowed now, from the active saveable
 * item, the current project and whether that project is running. Starting values come from the
 * most-recent-message cache. After that, mediator messages, the project's NameChanged feature
 * event, the saveable's StateChanged event and the coordinator's project-path change all lead to
 * UpdateState, which recomputes CanSave and SaveName and raises StateChanged only when either one
 * changed. Save and SaveAs prefer the active saveable and otherwise save the project through the
 * store. Discarding removes the coordinator and mediator handlers.
 */
using System;
using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Extensions;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Server;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
    /// <summary>
    /// Shared creation gives one monitor per container, so every importer sees the same state and
    /// the same event.
    /// </summary>
    [ExportService(ServiceType.MefSingleton, typeof(IActiveSaveableMonitor))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class ActiveSaveableMonitor : Discardable, IActiveSaveableMonitor, IKeyedEventSubscriber<FeatureEvent>
    {
        [ImportingConstructor]
        public ActiveSaveableMonitor(
            IMediator mediator,
            IMostRecentMessageCache cache,
            IWorkspaceResolver resolver,
            IProjectStore store,
            IDirectoryCoordinator coordinator)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            ArgumentValidator.CheckForNullReference(cache, "cache");
            ArgumentValidator.CheckForNullReference(resolver, "resolver");
            ArgumentValidator.CheckForNullReference(store, "store");
            ArgumentValidator.CheckForNullReference(coordinator, "coordinator");

            m_mediator = mediator;
            m_resolver = resolver;
            m_store = store;
            m_coordinator = coordinator;
            
            coordinator.CurrentProjectPathChanged += Coordinator_CurrentProjectPathChanged;
            Register(mediator);
            // Handlers are attached first; the constructor then seeds the fields from cached
            // messages and computes the first CanSave and SaveName.
            StoreDetailsAndUpdateState(cache);
        }
        
        void Coordinator_CurrentProjectPathChanged(object sender, EventArgs<string> e)
        {
            UpdateState();
        }

        private void Register(IMediator mediator)
        {
            mediator.RegisterHandler<SetCurrentProjectInfo>("SetCurrentProject", SetCurrentProject);
            mediator.RegisterHandler<bool>("ProjectRunning", SetProjectIsRunning);
			mediator.RegisterHandler<ISaveable>("SetActiveSaveable", SetActiveSaveable);
        }

        private void Unregister(IMediator mediator)
        {
            mediator.UnregisterHandler<SetCurrentProjectInfo>("SetCurrentProject", SetCurrentProject);
            mediator.UnregisterHandler<bool>("ProjectRunning", SetProjectIsRunning);
			mediator.UnregisterHandler<ISaveable>("SetActiveSaveable", SetActiveSaveable);
		}

        /// <summary>
        /// The old project is unsubscribed before the field is replaced, so only the current
        /// project's NameChanged reaches this object; a null Project clears it.
        /// </summary>
        private void SetCurrentProject(SetCurrentProjectInfo info)
        {
            Unsubscribe(m_currentProject);
            m_currentProject = info.Project;
            Subscribe(m_currentProject);
            UpdateState();
        }

        private void Unsubscribe(IProject project)
        {
            if (project != null)
            {
                project.Unsubscribe(FeatureEvent.NameChanged, this);
            }
        }

        private void Subscribe(IProject project)
        {
            if (project != null)
            {
                project.Subscribe(FeatureEvent.NameChanged, this);
            }
        }

        #region Implementation of IKeyedEventSubscriber<FeatureEvent>

        public void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
        {
            // Feature events go through UiSynchroniser before updating state, while the other
            // triggers call UpdateState directly.
            UiSynchroniser.Synchronise(() => UpdateState());
        }

        #endregion

        private void SetProjectIsRunning(bool isRunning)
        {
            m_projectRunning = isRunning;
            UpdateState();
        }

        private void SetActiveSaveable(ISaveable saveable)
        {
            // The order here is the same as in SetCurrentProject: detach the old saveable, swap,
            // attach the new one, then recompute.
            Unsubscribe(m_activeSaveable);
            m_activeSaveable = saveable;
            Subscribe(m_activeSaveable);
            UpdateState();
        }

        private void Unsubscribe(ISaveable saveable)
        {
            if (saveable != null)
            {
                saveable.StateChanged -= Saveable_NameChanged;
            }
        }

        private void Subscribe(ISaveable saveable)
        {
            if (saveable != null)
            {
                saveable.StateChanged += Saveable_NameChanged;
            }
        }

        private void Saveable_NameChanged(object sender, EventArgs e)
        {
            UpdateState();
        }
        
        private void StoreDetailsAndUpdateState(IMostRecentMessageCache cache)
        {
            StoreCurrentProjectDetails(cache);
            StoreActiveSaveableDetails(cache);
            UpdateState();
        }

        private void StoreCurrentProjectDetails(IMostRecentMessageCache cache)
        {
            SetCurrentProjectInfo info;

            // ProjectRunning is read only when a project was cached; with no cached project the
            // running flag is reset even if a ProjectRunning message exists.
            if (cache.GetMostRecentMessage("SetCurrentProject", out info))
            {
                m_currentProject = info.Project;

                if (!cache.GetMostRecentMessage("ProjectRunning", out m_projectRunning))
                {
                    // The explicit false keeps the field defined whatever the failed lookup wrote
                    // to its out argument.
                    m_projectRunning = false;
                }
            }
            else
            {
                m_currentProject = null;
                m_projectRunning = false;
            }
        }

        private void StoreActiveSaveableDetails(IMostRecentMessageCache cache)
        {
			// A failed lookup sets the field explicitly to null, for the same reason as the
			// running flag.
			if (!cache.GetMostRecentMessage("SetActiveSaveable", out m_activeSaveable))
			{
				m_activeSaveable = null;
			}
        }

        private void UpdateState()
        {
            bool stateChanged = UpdateCanSave();
            // The |= operator evaluates both updates, unlike ||, which would skip UpdateSaveName
            // whenever CanSave changed and leave SaveName stale.
            stateChanged |= UpdateSaveName();

            if (stateChanged)
            {
                OnStateChanged();
            }
        }

        private bool UpdateCanSave()
        {
            bool previous = CanSave;
            // Any active saveable allows saving, even while a project runs; with only a project,
            // saving is allowed only while it is not running. For example, a project with no
            // saveable that is running gives false.
            CanSave = (m_activeSaveable != null) || ((m_currentProject != null) && !m_projectRunning);
            return CanSave != previous;
        }

        private bool UpdateSaveName()
        {
            string name = SaveName;
			IProject currentProject = m_currentProject;
			ISaveable activeSaveable = m_activeSaveable;

            SaveName = GetTargetName(m_coordinator, currentProject, activeSaveable);

            // String inequality compares values, so recomputing an identical name raises no event.
            return SaveName != name;
        }

		/// <summary>
		/// The saveable wins when both are set and gives its FileName; a project alone gives its
		/// title from the coordinator; neither gives null.
		/// </summary>
		private static string GetTargetName(IDirectoryCoordinator coordinator, IProject project, ISaveable saveable)
		{
			string result;

			if ((project == null) && (saveable == null))
			{
				result = null;
			}
			else if (saveable != null)
			{
				result = saveable.FileName;
			}
			else
			{
				result = project.GetTitle(coordinator);
			}
			return result;
		}

        public bool CanSave
        {
            get;
            private set;
        }

        public string SaveName
        {
            get;
            private set;
        }

		public void Save()
		{
			// The fields are copied to locals so both the test and the call use the same objects;
			// with neither set, Save does nothing.
			ISaveable activeSaveable = m_activeSaveable;
            IProject currentProject = m_currentProject;
			
            if (activeSaveable != null)
			{
                activeSaveable.Save();
			}
			else if (currentProject != null)
			{
                // The project is saved with the workspace the resolver currently holds for it.
                Workspace.Workspace workspace = m_resolver.GetWorkspace(currentProject);
                SaveProject(currentProject, workspace);
			}
		}

        private void SaveProject(IProject project, Workspace.Workspace workspace)
        {
			m_store.Save(project, workspace);
        }

		public void SaveAs()
		{
			ISaveable activeSaveable = m_activeSaveable;
            IProject currentProject = m_currentProject;

            if (activeSaveable != null)
			{
                activeSaveable.SaveAs();
			}
			else if (currentProject != null)
			{
                Workspace.Workspace workspace = m_resolver.GetWorkspace(currentProject);
                SaveProjectAs(currentProject, workspace);
			}
		}

        private void SaveProjectAs(IProject project, Workspace.Workspace workspace)
        {
            // A project with no known path is saved into the coordinator's current directory with
            // a null file name. A known path such as C:\p\a.x is split into directory C:\p and
            // file name a.x.
            string path = m_coordinator.GetProjectPath(project);

            if (path == null)
            {
                m_store.SaveAs(project, workspace, m_coordinator.CurrentDirectory, null, true);
            }
            else
            {
                string directory = System.IO.Path.GetDirectoryName(path);
                string fileName = System.IO.Path.GetFileName(path);
                m_store.SaveAs(project, workspace, directory, fileName, true);
            }
        }

        public event EventHandler StateChanged;

        private void OnStateChanged()
        {
            // The handler is copied to a local so the null check and the call use the same
            // delegate list.
            var eventHandler = StateChanged;
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }

        #region Overrides of Discardable

        /// <summary>
        /// This reverses the coordinator subscription and the mediator registrations made in the
        /// constructor.
        /// </summary>
        protected override void OnDiscarding()
        {
            m_coordinator.CurrentProjectPathChanged -= Coordinator_CurrentProjectPathChanged;
            Unregister(m_mediator);
        }

        #endregion

        #region Fields

        private IMediator m_mediator;
        private IWorkspaceResolver m_resolver;
        private IProjectStore m_store;
        private IDirectoryCoordinator m_coordinator;
        private IProject m_currentProject;
        private bool m_projectRunning;
        private ISaveable m_activeSaveable;

        #endregion
    }
}
