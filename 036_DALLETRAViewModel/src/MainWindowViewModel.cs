/*
 * Drives the main window. On construction it checks and stores the injected services, starts the
 * service host process and registers message names with the most-recent-message cache. It then
 * registers its own mediator handlers and hooks configuration and project-path events. The title,
 * the reentrant-path flag and the unconfigured-items flag are bindable properties, recomputed when
 * the mediator sets a project, the project path changes, a feature is renamed or the configurable
 * state changes. Every close path ends in Close, which broadcasts ApplicationClosing, stops the
 * service process, saves settings and disposes the project. The imported settings store keeps the
 * connector factory's multithreaded-socket flag in step with one setting.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Cinch;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.Configuration;
using DALLETRA.ImageSourceMetadata;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Extensions;
using DALLETRA.ViewModel.Properties;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Events;

namespace DALLETRA.ViewModel
{
	/// <summary>
	/// With the NonShared policy, MEF creates a separate instance for each import instead of
	/// handing out one shared object.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.MainWindowViewModel")]
	internal sealed class MainWindowViewModel : ViewModelBase, IMainWindow
	{
		#region Fields

		/// <summary>
		/// One subscriber instance is kept for the whole lifetime, so SetCurrentProject can
		/// unsubscribe from the old project exactly the object it subscribed.
		/// </summary>
		private EventSubscriber m_subscriber;
		private IBaseSettingsStore m_settingsStore;
		private IUndoableActionAdder m_adder;
		private string m_title;
		/// <summary>
		/// Null when no project is set; ComposeTitle then returns just AppTitle and
		/// SetReentrantPathsExist reports false.
		/// </summary>
		private IProject m_project;
		private bool m_reentrantPathsExist;
		private bool m_unconfiguredItemsExist;
		/// <summary>
		/// Set by ExitApplication and by a forced exit; ClosingCommandExecuted reads it so the
		/// window's own closing event does not run the close sequence a second time.
		/// </summary>
		private bool m_closed;

		#endregion

		#region App Title

		public static string AppTitle
		{
			get { return DALLETRA.Resources.TextResources.UIApplicationName; }
		}

		#endregion

		#region Constructor

		[ImportingConstructor]
		public MainWindowViewModel(
			IMediator mediator, 
			IMostRecentMessageCache cache,
			IReentrantPathDescriptor descriptor,
			IServiceHostProcessManager processManager,
			[Import("TypeBrowserScreeningBehaviorMonitor", typeof(IScreeningBehaviorMonitor))]
				IScreeningBehaviorMonitor sbMonitor,
			IDirtyMonitorCollection dmCollection,
			IDirectoryCoordinator coordinator,
			IConfigurableMonitor configMonitor,
			IProjectStore store,
			IProjectAssimilator assimilator,
			[Import("ProjectUndoableActionAdder", typeof(IUndoableActionAdder))]
				IUndoableActionAdder projectAdder)
		{
			// Every dependency is required; a null argument throws before any event is hooked or
			// the service process is started.
			ArgumentValidator.CheckForNullReference(mediator, "mediator");
			ArgumentValidator.CheckForNullReference(cache, "cache");
			ArgumentValidator.CheckForNullReference(descriptor, "descriptor");
			ArgumentValidator.CheckForNullReference(processManager, "processManager");
			ArgumentValidator.CheckForNullReference(sbMonitor, "sbMonitor");
			ArgumentValidator.CheckForNullReference(dmCollection, "dmCollection");
			ArgumentValidator.CheckForNullReference(coordinator, "coordinator");
			ArgumentValidator.CheckForNullReference(configMonitor, "configMonitor");
			ArgumentValidator.CheckForNullReference(store, "store");
			ArgumentValidator.CheckForNullReference(assimilator, "assimilator");
			ArgumentValidator.CheckForNullReference(projectAdder, "projectAdder");

			Mediator = mediator;
			Cache = cache;
			Descriptor = descriptor;
			ProcessManager = processManager;
			TypeBrowserScreeningBehaviorMonitor = sbMonitor;
			DirtyMonitorCollection = dmCollection;
			DirectoryCoordinator = coordinator;
			ConfigMonitor = configMonitor;
			Store = store;
			Assimilator = assimilator;
			UndoableActionAdder = projectAdder;
			// GetTitle is given the directory coordinator, so a change of current project path can
			// change the title and must recompute it.
			coordinator.CurrentProjectPathChanged += (s, e) =>
			{
				UpdateTitle();
			};
			// Created before the mediator handlers are registered, because SetCurrentProject
			// passes it to Subscribe and Unsubscribe.
			m_subscriber = new EventSubscriber(this);

			// Start the service process
			processManager.Open();

			// At this point m_project is still null, so the initial title is AppTitle alone.
			UpdateTitle();
			// The cache is registered before this instance's own handlers are added to the
			// mediator.
			RegisterMediatorHandlersWithCache(cache);
			Register(mediator);

			// Only the handler is attached here; UnconfiguredItemsExist stays false until the
			// monitor first raises ConfigurableStateChanged.
			configMonitor.ConfigurableStateChanged += ConfigMonitor_ConfigurableStateChanged;

			// Both commands only broadcast a message with a null payload; whichever colleague
			// handles the message does the showing.
			this.ShowReentrantPathSummaryCommand = new RelayCommand(o => 
				mediator.NotifyColleagues<object>("ShowReentrantPathSummary", null));
			this.ShowConfigurationManagerCommand = new RelayCommand(o => 
				mediator.NotifyColleagues<object>("ShowConfigurationManager", null));

			// The command's argument wraps the window's closing event args, and
			// ClosingCommandExecuted sets their Cancel to refuse the close.
			this.ClosingCommand = new SimpleCommand<object, EventToCommandArgs>(ClosingCommandExecuted);
		}

		#endregion

		#region SettingsStore Property

		/// <summary>
		/// With AllowDefault, composition may leave this null when no store is exported; the setter
		/// then only detaches from any earlier store.
		/// </summary>
		[Import(AllowDefault = true)]
		public IBaseSettingsStore SettingsStore
		{
			get
			{
				return m_settingsStore;
			}
			set
			{
				// Returning on the same instance keeps the ValueChanged handler from being
				// attached twice.
				if (m_settingsStore == value)
				{
					return;
				}

				// The previous store is detached first so its later changes no longer drive the
				// connector factory.
				if (m_settingsStore != null)
				{
					m_settingsStore.ValueChanged -= SettingsStore_ValueChanged;
				}
				m_settingsStore = value;
				if (m_settingsStore != null)
				{
					m_settingsStore.ValueChanged += SettingsStore_ValueChanged;
					// The factory is set at once, so it matches the stored value without waiting
					// for a ValueChanged event.
					UpdateConnectorFactory(m_settingsStore);
				}
			}
		}

		private void SettingsStore_ValueChanged(object sender, EventArgs<string> e)
		{
			// Only this key affects the factory; changes to any other setting are ignored.
			if (e.Data == "CreateMultithreadedSocketsByDefault")
			{
				var store = (IBaseSettingsStore)sender;
				UpdateConnectorFactory(store);
			}
		}

		/// <summary>
		/// Only the first argument is used, as the location handed to Store.Load; the loaded info
		/// then goes to the assimilator. A null or empty array does nothing, and any further
		/// arguments are ignored.
		/// </summary>
		public void SetStartupArgs(string[] args)
		{
			if (args != null && args.Length > 0)
			{
				var firstArg = args[0];
				OpenedProjectInfo openedInfo = this.Store.Load(firstArg);
				this.Assimilator.Assimilate(openedInfo);
			}
		}

		/// <summary>
		/// Copies the stored boolean onto the factory returned by FactoryProvider, which is the
		/// same key that SettingsStore_ValueChanged reacts to.
		/// </summary>
		private void UpdateConnectorFactory(IBaseSettingsStore store)
		{
			var factory = FactoryProvider.GetConnectorFactory();
			factory.CreateMultithreadedSockets = store.GetValue<bool>("CreateMultithreadedSocketsByDefault");
		}

		#endregion

		#region Initialisation

		private void Register(IMediator mediator)
		{
			mediator.RegisterHandler<SetCurrentProjectInfo>("SetCurrentProject", SetCurrentProject);
			mediator.RegisterHandler<object>("EvaluateReentrantPaths", EvaluateReentrantPaths);
			mediator.RegisterHandler<object>("ExitApplication", ExitApplication);
		}

		public IMediator Mediator
		{
			get;
			private set;
		}

		private IMostRecentMessageCache Cache
		{
			get;
			set;
		}

		private IReentrantPathDescriptor Descriptor
		{
			get;
			set;
		}

		private IServiceHostProcessManager ProcessManager
		{
			get;
			set;
		}

		public IScreeningBehaviorMonitor TypeBrowserScreeningBehaviorMonitor
		{
			get;
			private set;
		}

		private IDirtyMonitorCollection DirtyMonitorCollection
		{
			get;
			set;
		}

		private IDirectoryCoordinator DirectoryCoordinator
		{
			get;
			set;
		}

		private IConfigurableMonitor ConfigMonitor
		{
			get;
			set;
		}

		private IProjectStore Store
		{
			get;
			set;
		}

		private IProjectAssimilator Assimilator
		{
			get;
			set;
		}

		/// <summary>
		/// The project-scoped adder is imported by contract name in the constructor; the setter
		/// raises a change notification through SetProperty.
		/// </summary>
		public IUndoableActionAdder UndoableActionAdder
		{
			get
			{
				return m_adder;
			}
			private set
			{
				SetProperty(ref m_adder, value, () => this.UndoableActionAdder);
			}
		}

		#endregion

		#region Title

		public string Title
		{
			get
			{
				return m_title;
			}
			private set
			{
				this.SetProperty(ref m_title, value, () => this.Title);
			}
		}

		private void UpdateTitle()
		{
			this.Title = this.ComposeTitle();
		}

		/// <summary>
		/// Example: a project whose GetTitle returns "Plant" produces "Plant - " followed by
		/// AppTitle.
		/// </summary>
		private string ComposeTitle()
		{
			if (m_project == null)
			{
				return AppTitle;
			}
			string title = m_project.GetTitle(this.DirectoryCoordinator);

			return string.Format("{0} - {1}", title, AppTitle);
		}

		#endregion

		#region Mediator Handlers

		/// <summary>
		/// Each call pairs a message name with the payload type the cache tracks for it; several
		/// names, such as ProjectRunning and ImportingProject, carry bool payloads.
		/// </summary>
		private void RegisterMediatorHandlersWithCache(IMostRecentMessageCache cache)
		{
			cache.Register<ITool>("SetActiveTool");
			cache.Register<FeatureTemplateViewModel>("SelectedFeatureTemplateChanged");
			cache.Register<SetCurrentProjectInfo>("SetCurrentProject");
			cache.Register<FeatureGroupContentViewModel>("SetActiveFeatureGroupContentViewModel");

			// Services
			cache.Register<IFilterEditor>("SetActiveFilterEditor");
			cache.Register<IFilterBuilder>("SetActiveFilterBuilder");
			cache.Register<INodeHierarchy>("SetActiveNodeHierarchy");
			cache.Register<IConnectorService>("SetActiveConnectorService");
			cache.Register<IConnectorConnectionService>("SetActiveConnectorConnectionService");
			cache.Register<IFeatureService>("SetActiveFeatureService");
			cache.Register<IZoomable>("SetActiveZoomable");
			cache.Register<ILimitableService>("SetActiveLimitableService");
			cache.Register<IInterruptibleService>("SetActiveInterruptibleService");
			cache.Register<IVisualOrderService>("SetActiveVisualOrderService");
			cache.Register<IPrintable>("SetActivePrintable");
			cache.Register<ILookupTableEditor>("SetActiveLookupTableEditor");
			cache.Register<ISaveable>("SetActiveSaveable");
			cache.Register<bool>("ProjectRunning");
			cache.Register<string>("TypeBrowserSearchTextSet");
			cache.Register<IAutoLayout>("SetActiveAutoLayout");
			cache.Register<IItemSelector>("SetActiveItemSelector");
			cache.Register<bool>("ProjectAssimilationInProgress");
			cache.Register<bool>("ImportingProject");
			cache.Register<ResolvedTypeViewModel>("SelectedResolvedTypeChanged");
		}

		#endregion

		#region SetCurrentProjectCommand

		/// <summary>
		/// The old project is unsubscribed and disposed before it is replaced, so it can no longer
		/// raise Renamed into this view model. GetProject may return null, which clears the
		/// project: the title falls back to AppTitle and the reentrant flag to false.
		/// </summary>
		private void SetCurrentProject(SetCurrentProjectInfo info)
		{
			if (m_project != null)
			{
				m_project.Unsubscribe(FeatureEvent.Renamed, m_subscriber);
				m_project.Dispose();
			}

			var newProject = SetCurrentProjectInfo.GetProject(info);
			m_project = newProject;

			if (m_project != null)
			{
				m_project.Subscribe(FeatureEvent.Renamed, m_subscriber);
			}

			UpdateTitle();
			SetReentrantPathsExist(newProject);
		}

		#endregion

		#region Evaluate Reentrant Paths

		/// <summary>
		/// The payload is ignored; the method re-evaluates whichever project is current.
		/// </summary>
		private void EvaluateReentrantPaths(object param)
		{
			this.SetReentrantPathsExist(m_project);
		}

		private void SetReentrantPathsExist(IProject project)
		{
			if (project == null)
			{
				this.ReentrantPathsExist = false;
				return;
			}

			// The descriptor alone decides the flag for a non-null project.
			this.ReentrantPathsExist = this.Descriptor.ReentrantPathsExist(project);
		}

		public bool ReentrantPathsExist
		{
			get
			{
				return m_reentrantPathsExist;
			}
			private set
			{
				this.SetProperty(ref m_reentrantPathsExist, value, () => this.ReentrantPathsExist);
			}
		}

		public ICommand ShowReentrantPathSummaryCommand
		{
			get;
			private set;
		}

		#endregion

		#region Unconfigured Items Exist

		private void ConfigMonitor_ConfigurableStateChanged(object sender, EventArgs e)
		{
			this.UpdateUnconfiguredItemsExist();
		}

		private void UpdateUnconfiguredItemsExist()
		{
			this.UnconfiguredItemsExist = this.ConfigMonitor.HasUnconfiguredItems;
		}

		public bool UnconfiguredItemsExist
		{
			get
			{
				return m_unconfiguredItemsExist;
			}
			private set
			{
				this.SetProperty(ref m_unconfiguredItemsExist, value, () => this.UnconfiguredItemsExist);
			}
		}

		public ICommand ShowConfigurationManagerCommand
		{
			get;
			private set;
		}

		#endregion

		#region ClosingCommand

		public ICommand ClosingCommand
		{
			get;
			private set;
		}

		/// <summary>
		/// If ExitApplication or a forced exit already closed everything, the window is let go
		/// without further checks. Otherwise the close sequence runs only if the dirty monitors
		/// allow it, and a refusal cancels the window close through the event args.
		/// </summary>
		private void ClosingCommandExecuted(EventToCommandArgs args)
		{
			if (!this.Closed)
			{
				if (!this.CloseIfAble())
				{
					var e = args.EventArgs as System.ComponentModel.CancelEventArgs;
					e.Cancel = true;
				}
			}
		}

		#endregion

		#region Close

		/// <summary>
		/// Closed becomes true only when CloseIfAble succeeded, so the later window closing event
		/// skips the close sequence; on refusal everything stays open.
		/// </summary>
		private void ExitApplication(object param)
		{
			this.Closed = this.CloseIfAble();
		}

		/// <summary>
		/// The message is shown and then the application closes without asking the dirty monitors,
		/// so unsaved changes are not offered for saving.
		/// </summary>
		public void AdviseOfInvalidLicence()
		{
			DisplayInvalidLicenceMessage();
			ExitApplicationByForce();
		}

		private void DisplayInvalidLicenceMessage()
		{
			ApplicationHelper.DoEvents();
			var message = new MessageBoxMediatorMessage(TextResources.UIApplicationName, TextResources.MessageBox_Text_InvalidLicence);
			this.Mediator.NotifyColleagues<IMessageBoxMediatorMessage>("MessageBox_Error_Ok", message);
		}

		/// <summary>
		/// Skips DirtyMonitorCollection.CanClose and marks the view model closed, so the following
		/// window closing event is not cancelled.
		/// </summary>
		private void ExitApplicationByForce()
		{
			Close();
			Closed = true;
		}

		public bool Closed
		{
			get
			{
				return m_closed;
			}
			private set
			{
				this.SetProperty(ref m_closed, value, () => this.Closed);
			}
		}

		/// <summary>
		/// Public so it can be called outside the close sequence; a null manager is skipped.
		/// </summary>
		public void CloseProcessManagerPermanently()
		{
			var manager = this.ProcessManager;
			if (manager != null)
			{
				manager.Close();
			}
		}

		/// <summary>
		/// Closes if all resources that need to be saved/cleaned up are indeed cleaned up.
		/// </summary>
		/// <returns>True, if the MainWindow can close, otherwise false.</returns>
		private bool CloseIfAble()
		{
			// The dirty monitors decide; Close runs only when they report that closing is allowed.
			var canClose = this.DirtyMonitorCollection.CanClose();
			if (canClose)
			{
				Close();
			}
			return canClose;
		}

		/// <summary>
		/// ApplicationClosing is broadcast before the service process is closed, and settings are
		/// saved before the project is disposed. m_project keeps its reference after Dispose.
		/// </summary>
		private void Close()
		{
			// Clean-up
			this.Mediator.NotifyColleagues<object>("ApplicationClosing", null);
			CloseProcessManagerPermanently();

			// Save and dispose
			Settings.Default.Save();
			if (m_project != null)
			{
				m_project.Dispose();
			}
		}

		#endregion
		#region EventSubscriber Class

		/// <summary>
		/// Reacts only to FeatureEvent.Renamed from the current project, refreshing the host's
		/// title through the host's Synchronise; any other key is ignored.
		/// </summary>
		private sealed class EventSubscriber : IKeyedEventSubscriber<FeatureEvent>
		{
			private MainWindowViewModel m_host;

			public EventSubscriber(MainWindowViewModel host)
			{
				m_host = host;
			}

			public void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
			{
				FeatureEvent e = args.Key;
				if (e == FeatureEvent.Renamed)
				{
					m_host.Synchronise(() =>
					{
						m_host.UpdateTitle();
					});
				}
			}
		}

		#endregion
	}
}
