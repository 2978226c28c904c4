using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.Events;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel
{
	[ExportViewModel("DALLETRA.ViewModel.BreakpointManagerViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class BreakpointManagerViewModel : ActionableItemsViewModel
	{
		#region Fields

		private IBreakpointEditor m_editor;
		private IRuntimeManager m_manager;
		private IProject m_currentProject;
		private ThreadBlockingRaceConditionMitigator m_mitigator;
		private int m_blockedThreadCount;

		#endregion

		#region Ctor

		[ImportingConstructor]
		public BreakpointManagerViewModel(IMediator mediator, IBreakpointEditor editor, IRuntimeManager manager) : base(mediator)
		{
			ArgumentValidator.CheckForNullReference(editor, "editor");
			ArgumentValidator.CheckForNullReference(manager, "manager");

			m_editor = editor;
			m_manager = manager;

			Title = TextResources.Title_BreakpointManager;

			m_interruptibles = new SynchronisedObservableCollection<InterruptibleViewModel>();

			// The mitigator is created before any mediator message can arrive, because
			// ThreadBlocked and ThreadReleased are routed through it to keep the blocked-thread
			// count consistent.
			m_mitigator = new ThreadBlockingRaceConditionMitigator();
			m_mitigator.ThreadBlocked += Mitigator_ThreadBlocked;
			m_mitigator.ThreadReleased += Mitigator_ThreadReleased;

			Interruptibles = CreateView(m_interruptibles);

			SetCommands();

			// Called with m_allBreakpointsEnabled still false, so the initial tooltip offers
			// "disable all".
			UpdateToggleEnableAllBreakpointsToolTipText();

			SubscribeToCommandManager();
		}

		#endregion

		#region Mediator Registration
		
		protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
		{
			base.AcquireMediatorMessageHandlerInfo(registrar);

			registrar.Add<object>		("ShowBreakpointManager", Show);
			registrar.Add<SetCurrentProjectInfo>("SetCurrentProject", SetProject);
			registrar.Add<IInterruptible>("BreakpointSet", SetBreakpoint);
			registrar.Add<IInterruptible>("BreakpointBehaviourChanged", UpdateInterruptBehaviour);
			registrar.Add<IInterruptible>("BreakpointCleared", RemoveBreakpoint);

			// NB.	Break manager respond to ThreadBlocked/ThreadReleased to account for multithreaded race condition for breakpoint count.
			//		When a thread hits a breakpoint, first msg is sent by HandleThreadBlock to stop the thread, then msg is sent by
			//		ExecuteThreadInterrupt to notify subscribers that thread hit breakpoint.  Once breakpoint count is 1, ThreadsBlocked
			//		message is sent (which among other things allows mutator menu items to be disabled).  However breakpoint manager occasionally
			//		misses second msg (if after releasing interrupting thread on this collection, another thread jumps in and hits 
			//		releasing breakpoint (before ExecuteThreadInterrupt msg received) in which case count increases to 2 before
			//		win process notifies ExecuteThreadInterrupt subscribers, and when it does decrease to 1 these subscribers are never notified.
			//		To mitigate this we only decrease count when ThreadReleased is received, decreasing if required at this point (see 
			//		ThreadBlockingRaceConditionMitigator)
			registrar.Add<ThreadInterruptInfo>("ThreadBlocked", RegisterPausedThread);
			registrar.Add<ThreadInterruptInfo>("ThreadReleased", RegisterReleasedThread);

			// NB.	Paused threads should be forgotten for a running project - to ensure that if a layout is continued
			//		(and all previously active breakpoints have been cancelled), the Threads Blocked state won't wrongly
			//		be in force and prevent mutator use.  Breakpoints that have interrupt behaviour will retain the
			//		behaviour so will still generate interrupts and breakpoints.
			// NNB.	When a project password is supplied, initial running of project will be via ProjectPasswordSupplied
			//		whereby first IsRunning is set to true, then password message is sent
			registrar.Add<bool>("ProjectRunning", SetProjectIsRunning);

			// NB.	Add breakpoints when project is reloaded.  This will also occur when encrypted projects are saved with new password (via reload),
			//		but in this situation breakpoints will be removed based on SetCurrentProject; if not saved they will remain though
			// NNB.	When a project password is supplied, initial running of project will be via ProjectPasswordSupplied
			//		whereby first IsRunning is set to true, then password message is sent, here we add breakpoints
			registrar.Add<IProject>("ProjectPasswordSupplied", LoadBreakpoints);

			registrar.Add<object>("ReloadBreakpoints", ReloadBreakpoints);
		}

		private void SetProject(SetCurrentProjectInfo info)
		{
			IProject project = SetCurrentProjectInfo.GetProject(info);
			SetProject(project);
		}

		private void SetProject(IProject project)
		{
			// Existing rows are discarded before loading so view models from the previous project
			// drop their subscriptions. m_currentProject is assigned last, after the new
			// breakpoints are loaded.
			Clear();
			LoadBreakpoints(project);
			m_currentProject = project;
		}

		private void LoadBreakpoints(IProject project)
		{
			if(project != null)
			{
				IPasswordRequester passwordHolder = project;
				IPasswordProvider passwordProvider = passwordHolder.GetPasswordProvider();

				IEnumerable<IInterruptible> interruptibles;

				// GetNestedInterruptiblesWithInterrupts runs inside PasswordPromptNegater, which
				// is disposed once the call returns.
				using(new PasswordPromptNegater(passwordProvider))
				{
					interruptibles = project.GetNestedInterruptiblesWithInterrupts();
				}

				foreach(IInterruptible item in interruptibles)
				{
					SetBreakpoint(item);
				}
			}
		}

		/// <summary>
		/// Reloads from the stored project. If none has been set, Clear still runs and
		/// LoadBreakpoints does nothing for a null project, so the list ends up empty.
		/// </summary>
		private void ReloadBreakpoints(object param)
		{
			SetProject(m_currentProject);
		}

		private void Clear()
		{
			foreach(InterruptibleViewModel item in m_interruptibles)
			{
				item.Discard();
			}
			m_interruptibles.Clear();
		}

		internal void SetBreakpoint(IInterruptible interruptible)
		{
			InterruptibleViewModel viewModel = Find(interruptible);

			if(viewModel == null)
			{
				// NB. CreateAndAddViewModel() eventually causes binding of data grids' data context to InterruptibleViewModel collection,
				// which causes the breakpoint manager to open and populate (all windows automatically created by MEF are bound to a 
				// customised view model create by MefWindowManager)
				CreateAndAddViewModel(interruptible);
			}
			else
			{
				viewModel.Update();
			}
		}

		private InterruptibleViewModel CreateAndAddViewModel(IInterruptible interruptible)
		{
			InterruptibleViewModel viewModel = new InterruptibleViewModel(interruptible, PerformItemAction, Mediator);
			viewModel.PropertyChanged += InterruptibleViewModel_PropertyChanged;

			m_interruptibles.Add(viewModel);

			return viewModel;
		}

		private void InterruptibleViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the enabled flag is pushed back to the editor. Other property changes on the
			// row are ignored here.
			if(e.PropertyName == s_interruptBehaviourIsEnabledPropertyName)
			{
				InterruptibleViewModel viewModel = (InterruptibleViewModel) sender;

				// NB. InterruptBehaviourIsEnabled can only be changed for blocks with interrupt behaviour

				IHierarchicalComponent hierarchicalComponent = viewModel.Interruptible as IHierarchicalComponent;

				// Interruptibles that are not IHierarchicalComponent cannot have a runtime
				// breakpoint updated, so the toggle only changes the row.
				if(hierarchicalComponent != null)
				{
					m_editor.UpdateRuntimeBreakpoint(hierarchicalComponent, viewModel.Interruptible.InterruptBehaviour);
				}
			}
		}

		private void UpdateInterruptBehaviour(IInterruptible interruptible)
		{
			InterruptibleViewModel viewModel = Find(interruptible);

			if(viewModel != null)
			{
				viewModel.Update();
			}
		}

		internal void RemoveBreakpoint(IInterruptible interruptible)
		{
			InterruptibleViewModel viewModel = Find(interruptible);

			if(viewModel != null)
			{
				// A breakpoint that still has paused threads keeps its row so those threads can
				// still be stepped or resumed. Update refreshes it to show the cleared behaviour
				// instead.
				if(viewModel.PausedThreadCount == 0)
				{
					viewModel.Discard();
					m_interruptibles.Remove(viewModel);
				}
				else
				{
					viewModel.Update();
				}
			}
		}

		private void Mitigator_ThreadBlocked(object sender, EventArgs<ThreadInterruptInfo> e)
		{
			// NB. Handles any situations where we do miss a ThreadBlocked message and only receive a ThreadReleased
			ThreadInterruptInfo info = e.Data;
			IInterruptible interruptible = info.Interruptible;

			InterruptibleViewModel viewModel = Find(interruptible);

			if(viewModel == null)
			{
				// NB. CreateAndAddViewModel() eventually causes binding of data grids' data context to InterruptibleViewModel collection,
				// which causes the breakpoint manager to open and populate (all windows automatically created by MEF are bound to a 
				// customised view model create by MefWindowManager)
				viewModel = CreateAndAddViewModel(interruptible);
			}

			viewModel.AddPausedThread(info.ThreadId);

			// InterruptibleBlocking is sent only for the first paused thread on this breakpoint; a
			// second thread pausing at the same place sends nothing more.
			if (viewModel.PausedThreadCount == 1)
			{
				Mediator.NotifyColleagues("InterruptibleBlocking", interruptible);
			}

			// Counts blocked threads across all breakpoints, not per breakpoint, so
			// ThreadsBlocked(true) is sent only on the transition from zero to one paused thread
			// anywhere.
			if(++m_blockedThreadCount == 1)
			{
				// This message will also cause the state of the run project command to be updated after stepping a breakpoint
				Mediator.NotifyColleagues("ThreadsBlocked", true);
			}
		}

		private void Mitigator_ThreadReleased(object sender, EventArgs<ThreadInterruptInfo> e)
		{
			ThreadInterruptInfo info = e.Data;
			IInterruptible interruptible = info.Interruptible;

			InterruptibleViewModel viewModel = Find(interruptible);

			if(viewModel != null)
			{
				viewModel.RemovePausedThread(info.ThreadId);

				// Once the last thread leaves, a row that only exists because a thread paused
				// there (no interrupt behaviour) is discarded and dropped. Rows for real
				// breakpoints stay listed.
				if (viewModel.PausedThreadCount == 0)
				{
					Mediator.NotifyColleagues("InterruptibleNotBlocking", interruptible);

					// HasInterruptBehaviour decides whether the row is a breakpoint the user set
					// or just a stop point shown while threads were paused on it.
					if (!viewModel.HasInterruptBehaviour)
					{
						viewModel.Discard();
						m_interruptibles.Remove(viewModel);
					}
				}
			}

			// The mitigator releases only what it blocked, so the count goes down even when the
			// row is gone (the list was reloaded). ThreadsBlocked(false) is sent only on the return
			// to zero.
			if(--m_blockedThreadCount == 0)
			{
				// This message will also cause the state of the run project command to be updated after stepping a breakpoint
				Mediator.NotifyColleagues("ThreadsBlocked", false);
			}
		}

		private void RegisterPausedThread(ThreadInterruptInfo info)
		{
			m_mitigator.RegisterBlock(info);
		}

		private void RegisterReleasedThread(ThreadInterruptInfo info)
		{
			m_mitigator.RegisterRelease(info);
		}

		private void SetProjectIsRunning(bool isRunning)
		{
			if(!isRunning)
			{
				// The mitigator and the blocked count are reset together when the project stops,
				// so the next run starts from zero with no stale ThreadsBlocked state.
				m_mitigator.Reset();
				m_blockedThreadCount = 0;
				
				// NB. Remove breakpoints views that do not have an interrupt behaviour
				InterruptibleViewModel[] itemsToRemove = m_interruptibles.Where(vm => !vm.HasInterruptBehaviour).ToArray();

				foreach(InterruptibleViewModel itemToRemove in itemsToRemove)
				{
					itemToRemove.Discard(); // NB. Clean up
					m_interruptibles.Remove(itemToRemove);
				}

				// Rows that remain are real breakpoints. Only their paused threads are cleared, so
				// they still raise interrupts on the next run.
				foreach(InterruptibleViewModel viewModel in m_interruptibles)
				{
					viewModel.ClearPausedThreads();
				}
			}
		}

		#endregion

		#region CommandManager.RequerySuggested

		private event EventHandler m_requerySuggested;

		private void SubscribeToCommandManager()
		{
			// NB. The message to listen for is in fact a weak event, however the command manager keeps a strong
			// reference to it, and so this strong reference will in fact prevent the view model from being 
			// GC'd during its lifetime - directly unsubscribing it accounts for this.  Note, typically one would
			// use the WeakEventManager to prevent this situation, but we don't have it available in .Net 4.0
			m_requerySuggested = CommandManager_RequerySuggested;
			// The handler is held in a field so the exact same delegate instance can be removed in
			// OnDiscarding.
			CommandManager.RequerySuggested += m_requerySuggested;
		}

		protected override void OnDiscarding()
		{
			base.OnDiscarding();

			// Unsubscribing here lets the view model be collected after discard; otherwise the
			// command manager's reference keeps it alive.
			CommandManager.RequerySuggested -= m_requerySuggested;
			m_requerySuggested = null;
		}

		private void CommandManager_RequerySuggested(object sender, EventArgs e)
		{
			// RequerySuggested fires often, on focus and input changes, so every row's location is
			// refreshed with each requery.
			UpdateInterruptibleLocations();
		}

		private void UpdateInterruptibleLocations()
		{
			foreach(InterruptibleViewModel viewModel in m_interruptibles)
			{
				viewModel.UpdateLocation();
			}
		}

		#endregion

		#region Root Collection

		public ICollectionView Interruptibles { get; private set; }

		private ICollectionView CreateView(IEnumerable<InterruptibleViewModel> viewModels)
		{
			// The default view is shared by all bindings to this collection, so any sort order it
			// has is what previous and next navigation follow.
			return System.Windows.Data.CollectionViewSource.GetDefaultView(viewModels);
		}

		private InterruptibleViewModel Find(IInterruptible interruptible)
		{
			return m_interruptibles.FirstOrDefault(vm => vm.Interruptible == interruptible);
		}

		#endregion

		#region Column Source

		public IGridViewColumnDescriptor[] ColumnSource
		{
			get
			{
				// Built once on first access and cached, so the same descriptor array is returned
				// to every binding.
				if(m_columnSource == null)
				{
					m_columnSource = CreateColumnSource();
				}
				return m_columnSource;
			}
		}

		private IGridViewColumnDescriptor[] CreateColumnSource()
		{
			// Note: 'GridViewColumnHeaderTemplate' is a resource in the assembly 
			// that observes this convention, can't obtain it's enum reference here
			// must duplicate its string value here
			string resourceForColumnHeaderTemplateName = "GridViewColumnHeaderTemplate";

			// The first column has no header text and relies on its template. Widths are fixed
			// pixel values: 45, 300, 300, 100.
			return new GridViewColumnDescriptor[]
			{
				new GridViewColumnDescriptor{ Header = null, 
											  HeaderTemplateName = resourceForColumnHeaderTemplateName, 
											  CellTemplateName = "BreakpointDataTemplate", 
											  Width = 45, },
				new GridViewColumnDescriptor{ Header = TextResources.ColHeader_Location, 
											  HeaderTemplateName = resourceForColumnHeaderTemplateName, 
											  BindingFieldName = "Location", 
											  Width = 300 },
				new GridViewColumnDescriptor{ Header = TextResources.ColHeader_Behaviour, 
											  HeaderTemplateName = resourceForColumnHeaderTemplateName, 
											  BindingFieldName = "BehaviourDescription", 
											  Width = 300 },
				new GridViewColumnDescriptor{ Header = TextResources.ColHeader_Threads, 
											  HeaderTemplateName = resourceForColumnHeaderTemplateName, 
											  CellTemplateName = "PausedThreadsDataTemplate", 
											  Width = 100 },
			};
		}

		#endregion

		#region Action

		protected override bool CanActionItem
		{
			get
			{
				return SelectedItem != null;
			}
		}

		protected override void GoToCurrent()
		{
			InterruptibleViewModel viewModel = SelectedItem;

			if(viewModel != null)
			{
				PerformItemAction(viewModel.Interruptible);
			}
		}

		protected override void GoToPrevious()
		{
			InterruptibleViewModel viewModel = SelectedItem;

			if(viewModel == null)
			{
				return;
			}

			List<InterruptibleViewModel> viewModels = Interruptibles.Cast<InterruptibleViewModel>().ToList();

			// The wrap checks compare against the view's current order (sorting or filtering
			// included), not the raw collection. If the selected item is absent from the view,
			// IndexOf gives -1, which would index outside the list.
			if(viewModel == viewModels[0])
			{
				// Moving back from the first item wraps to the last.
				SelectedItem = viewModels.Last();
			}
			else
			{
				int index = viewModels.IndexOf(viewModel);
				SelectedItem = viewModels[index - 1];
			}

			PerformItemAction(SelectedItem.Interruptible);
		}

		protected override void GoToNext()
		{
			InterruptibleViewModel viewModel = SelectedItem;

			if(viewModel == null)
			{
				return;
			}

			List<InterruptibleViewModel> viewModels = Interruptibles.Cast<InterruptibleViewModel>().ToList();

			if(viewModel == viewModels.Last())
			{
				// Moving forward from the last item wraps to the first.
				SelectedItem = viewModels[0];
			}
			else
			{
				int index = viewModels.IndexOf(viewModel);
				SelectedItem = viewModels[index + 1];
			}

			PerformItemAction(SelectedItem.Interruptible);
		}

		private void PerformItemAction(IInterruptible interruptible)
		{
			PerformItemAction(interruptible, Mediator, AutoPanAndZoom, AutoSelect);
		}

		private static void PerformItemAction(object model, IMediator mediator, bool autoPanAndZoom, bool autoSelect)
		{
			if (model == null)
			{
				return;
			}

			// With both auto options off, navigating only changes the selection and sends no
			// message to the design surface.
			if (!autoPanAndZoom && !autoSelect)
			{
				return;
			}

			object[] interruptibles = new[] { model };

			// When both options are set, one combined message is sent and the method returns, so
			// the single-purpose messages below are never sent as well.
			if (autoPanAndZoom)
			{
				if (autoSelect)
				{
					mediator.NotifyColleagues("PanZoomAndSelectObjects", interruptibles);
					return;
				}
			}

			if (autoPanAndZoom)
			{
				mediator.NotifyColleagues("PanAndZoomToObjects", interruptibles);
			}
			else if (autoSelect)
			{
				mediator.NotifyColleagues("SelectObjects", interruptibles);
			}
		}

		#endregion

		#region Mutators

		public InterruptibleViewModel SelectedItem
		{
			get
			{
				return m_selectedItem;
			}
			set
			{
				SetProperty(ref m_selectedItem, value, () => SelectedItem);
			}
		}

		public InterruptibleViewModel[] SelectedItems
		{
			get
			{
				return m_interruptibles.Where(vm => vm.IsSelected).ToArray();
			}
		}

		public PausedThreadViewModel[] SelectedPausedThreads
		{
			get
			{
				return SelectedItems.SelectMany(vm => vm.PausedThreads.Cast<PausedThreadViewModel>()).Where(vm => vm.IsSelected).ToArray();
			}
		}

		private IInterruptible GetSoleSelectedInterruptible()
		{
			InterruptibleViewModel[] viewModels = SelectedItems;

			if(viewModels.Length != 1)
			{
				return null;
			}

			return viewModels[0].Interruptible;
		}

		private InterruptibleViewModel m_selectedItem;

		#region All Breakpoints State

		private bool m_allBreakpointsEnabled;
		private string m_toggleEnableAllBreakpointsToolTipText;

		#endregion

		#endregion

		#region Commands

		private SynchronisedObservableCollection<InterruptibleViewModel> m_interruptibles;
		private IGridViewColumnDescriptor[] m_columnSource;

		private void SetCommands()
		{
			SetBreakpointCommand					= new RelayCommand(SetBreakpointCommandExecuted,					SetBreakpointCommandCanExecute);
			EditBreakpointCommand					= new RelayCommand(EditBreakpointCommandExecuted,					EditBreakpointCommandCanExecute);
			
			RemoveSelectedBreakpointsCommand		= new RelayCommand(RemoveSelectedBreakpointsCommandExecuted,		RemoveSelectedBreakpointsCommandCanExecute);
			RemoveAllBreakpointsCommand				= new RelayCommand(RemoveAllBreakpointsCommandExecuted,				RemoveAllBreakpointsCommandCanExecute);

			ToggleEnableAllBreakpointsCommand		= new RelayCommand(ToggleEnableAllBreakpointsCommandExecuted,		ToggleEnableAllBreakpointsCommandCanExecute);

			StepBreakpointThreadsCommand			= new RelayCommand(StepBreakpointThreadsCommandExecuted,			StepBreakpointThreadsCommandCanExecute);
			StepSelectedThreadsCommand				= new RelayCommand(StepSelectedThreadsCommandExecuted,				StepSelectedThreadsCommandCanExecute);
			ResumeBreakpointThreadsCommand			= new RelayCommand(ResumeBreakpointThreadsCommandExecuted,			ResumeBreakpointThreadsCommandCanExecute);
			ResumeSelectedThreadsCommand			= new RelayCommand(ResumeSelectedThreadsCommandExecuted,			ResumeSelectedThreadsCommandCanExecute);
		}

		#region Set Breakpoint and Edit Breakpoint

		public ICommand SetBreakpointCommand { get; private set; }

		private bool SetBreakpointCommandCanExecute(object param)
		{
			IInterruptible interruptible = GetSoleSelectedInterruptible();
			// A breakpoint can be set only when exactly one row is selected and it has no
			// behaviour yet. Edit requires the opposite, so the two are never both enabled.
			return interruptible != null && interruptible.InterruptBehaviour == null;
		}

		private void SetBreakpointCommandExecuted(object param)
		{
			IInterruptible interruptible = GetSoleSelectedInterruptible();

			// The check is repeated because the command can run after the selection or the
			// behaviour has changed since CanExecute was evaluated.
			if(interruptible != null && interruptible.InterruptBehaviour == null)
			{
				m_editor.AddBreakpoint(interruptible);
			}
		}

		public ICommand EditBreakpointCommand { get; private set; }

		private bool EditBreakpointCommandCanExecute(object param)
		{
			IInterruptible interruptible = GetSoleSelectedInterruptible();
			return interruptible != null && interruptible.InterruptBehaviour != null;
		}

		private void EditBreakpointCommandExecuted(object param)
		{
			IInterruptible interruptible = GetSoleSelectedInterruptible();

			if(interruptible != null && interruptible.InterruptBehaviour != null)
			{
				m_editor.EditBreakpoint(interruptible);
			}
		}

		#endregion

		#region Remove Breakpoints

		public ICommand RemoveSelectedBreakpointsCommand { get; private set; }

		private InterruptibleViewModel[] GetSelectedInterruptiblesWithInterruptBehaviour()
		{
			return GetInterruptiblesWithInterruptBehaviour(SelectedItems);	
		}

		private InterruptibleViewModel[] GetAllInterruptiblesWithInterruptBehaviour()
		{
			return GetInterruptiblesWithInterruptBehaviour(m_interruptibles.ToArray());
		}

		private InterruptibleViewModel[] GetInterruptiblesWithInterruptBehaviour(InterruptibleViewModel[] items)
		{
			return items.Where(vm => vm.HasInterruptBehaviour).ToArray();
		}

		private bool RemoveSelectedBreakpointsCommandCanExecute(object param)
		{
			return GetSelectedInterruptiblesWithInterruptBehaviour().Length > 0;
		}

		private void RemoveSelectedBreakpointsCommandExecuted(object param)
		{
			// Each removal goes through the editor. The row itself disappears only when the
			// BreakpointCleared message comes back, and only if no threads are paused there.
			foreach(InterruptibleViewModel viewModel in GetSelectedInterruptiblesWithInterruptBehaviour())
			{
				m_editor.RemoveBreakpoint(viewModel.Interruptible);
			}
		}

		public ICommand RemoveAllBreakpointsCommand { get; private set; }

		private bool RemoveAllBreakpointsCommandCanExecute(object param)
		{
			return GetAllInterruptiblesWithInterruptBehaviour().Length > 0;
		}

		private void RemoveAllBreakpointsCommandExecuted(object param)
		{
			foreach(InterruptibleViewModel viewModel in GetAllInterruptiblesWithInterruptBehaviour())
			{
				m_editor.RemoveBreakpoint(viewModel.Interruptible);
			}
		}

		#endregion

		#region Toggle Enable All Breakpoints

		public ICommand ToggleEnableAllBreakpointsCommand { get; private set; }

		private bool ToggleEnableAllBreakpointsCommandCanExecute(object param)
		{
			return GetAllInterruptiblesWithInterruptBehaviour().Length > 0;
		}

		private void ToggleEnableAllBreakpointsCommandExecuted(object param)
		{
			foreach(InterruptibleViewModel viewModel in GetAllInterruptiblesWithInterruptBehaviour())
			{
				// The flag holds the opposite of the current state: each row is set to
				// m_allBreakpointsEnabled and then the flag is flipped. Starting from false, the
				// first click disables all rows and the flag becomes true, so the tooltip then
				// offers "enable all".
				viewModel.InterruptBehaviourIsEnabled = m_allBreakpointsEnabled;
			}

			m_allBreakpointsEnabled = !m_allBreakpointsEnabled;

			UpdateToggleEnableAllBreakpointsToolTipText();
		}

		private void UpdateToggleEnableAllBreakpointsToolTipText()
		{
			// A true flag means the next click enables, so the tooltip shows the enable text.
			ToggleEnableAllBreakpointsToolTipText = m_allBreakpointsEnabled ? TextResources.ToolTip_EnableAllBreakpoints : TextResources.ToolTip_DisableAllBreakpoints;
		}

		public string ToggleEnableAllBreakpointsToolTipText
		{
			get
			{
				return m_toggleEnableAllBreakpointsToolTipText;
			}
			private set
			{
				SetProperty(ref m_toggleEnableAllBreakpointsToolTipText, value, () => ToggleEnableAllBreakpointsToolTipText);
			}
		}

		#endregion

		#region Step and Resume

		private IEnumerable<PausedThreadViewModel> GetPausedThreadsForSelectedInterruptibles()
		{
			return SelectedItems.SelectMany(vm => vm.PausedThreads.OfType<PausedThreadViewModel>());
		}

		#region Breakpoints

		public ICommand StepBreakpointThreadsCommand { get; private set; }

		private bool StepBreakpointThreadsCommandCanExecute(object param)
		{
			// Enabled when any selected breakpoint has at least one paused thread. The query is
			// re-run on each requery.
			return GetPausedThreadsForSelectedInterruptibles().Count() > 0;
		}

		private void StepBreakpointThreadsCommandExecuted(object param)
		{
			foreach (InterruptibleViewModel viewModel in SelectedItems)
			{
				IHierarchicalComponent hierarchicalComponent = viewModel.Interruptible as IHierarchicalComponent;

				// Steps every paused thread at each selected breakpoint with one call per
				// breakpoint. Breakpoints with no paused threads are skipped.
				if (hierarchicalComponent != null && viewModel.PausedThreadCount > 0)
				{
					m_manager.Step(hierarchicalComponent);
				}
			}
		}

		#endregion

		#region Selected Paused Threads

		public ICommand StepSelectedThreadsCommand { get; private set; }

		public PausedThreadViewModel[] GetSelectedPausedThreads()
		{
			// Looks through every row, not only the selected ones, so a paused thread stays
			// selected even when its breakpoint row is not.
			return m_interruptibles.SelectMany(vm => vm.PausedThreads.OfType<PausedThreadViewModel>()).Where(vm => vm.IsSelected).ToArray();
		}

		private bool StepSelectedThreadsCommandCanExecute(object param)
		{
			return GetSelectedPausedThreads().Count() > 0;
		}

		private void StepSelectedThreadsCommandExecuted(object param)
		{
			foreach (InterruptibleViewModel viewModel in m_interruptibles)
			{
				IHierarchicalComponent hierarchicalComponent = viewModel.Interruptible as IHierarchicalComponent;

				if(hierarchicalComponent != null)
				{
					// One Step call is made per selected thread, using the thread id, so other
					// threads paused at the same breakpoint stay paused.
					foreach(PausedThreadViewModel pausedThreadViewModel in viewModel.PausedThreads.OfType<PausedThreadViewModel>().Where(ptvm => ptvm.IsSelected))
					{
						m_manager.Step(hierarchicalComponent, pausedThreadViewModel.ThreadId);
					}
				}
			}
		}

		#endregion

		#region Breakpoints

		public ICommand ResumeBreakpointThreadsCommand { get; private set; }

		private bool ResumeBreakpointThreadsCommandCanExecute(object param)
		{
			return GetPausedThreadsForSelectedInterruptibles().Count() > 0;
		}

		private void ResumeBreakpointThreadsCommandExecuted(object param)
		{
			foreach (InterruptibleViewModel viewModel in SelectedItems)
			{
				IHierarchicalComponent hierarchicalComponent = viewModel.Interruptible as IHierarchicalComponent;

				// Resumes all threads at each selected breakpoint that has any; the
				// selected-thread variant below resumes one thread id at a time.
				if (hierarchicalComponent != null && viewModel.PausedThreadCount > 0)
				{
					m_manager.Resume(hierarchicalComponent);
				}
			}
		}

		#endregion

		#region Selected Paused Threads

		public ICommand ResumeSelectedThreadsCommand { get; private set; }

		private bool ResumeSelectedThreadsCommandCanExecute(object param)
		{
			return GetSelectedPausedThreads().Count() > 0;
		}

		private void ResumeSelectedThreadsCommandExecuted(object param)
		{
			foreach (InterruptibleViewModel viewModel in m_interruptibles)
			{
				IHierarchicalComponent hierarchicalComponent = viewModel.Interruptible as IHierarchicalComponent;

				if (hierarchicalComponent != null)
				{
					foreach (PausedThreadViewModel pausedThreadViewModel in viewModel.PausedThreads.OfType<PausedThreadViewModel>().Where(ptvm => ptvm.IsSelected))
					{
						m_manager.Resume(hierarchicalComponent, pausedThreadViewModel.ThreadId);
					}
				}
			}
		}

		#endregion

		#endregion

		#endregion

		private static readonly string s_interruptBehaviourIsEnabledPropertyName = "InterruptBehaviourIsEnabled";
	}
}
