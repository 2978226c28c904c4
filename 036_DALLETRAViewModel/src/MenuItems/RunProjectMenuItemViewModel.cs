using System.ComponentModel.Composition;
using System.Windows.Input;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;
using ResourceStrings = DALLETRA.Resources.TextResources;

namespace DALLETRA.ViewModel.MenuItems
{
	/// <summary>
	/// A MenuItem that comprises of one object that both runs and resumes the project.
	/// </summary>
	[ExportViewModel("DALLETRA.ViewModel.RunProjectMenuItemViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class RunProjectMenuItemViewModel : MessageCacheMenuItemViewModel
	{
		private IRuntimeManager m_runtimeManager;
		private IServiceHostProcessManager m_processManager;
		private ProjectSettingsViewModel m_projectSettings;
		private bool m_isRunning;

		/// <summary>
		/// Starts a project if it is disabled, or resumes a project if it is porepared to continue.
		/// </summary>
		/// <remarks>This will operate on whichever model hasn't expired last.</remarks>
		/// <param name="mediator">The mediator shared amongst view models.</param>
		/// <param name="cache">The cache to check and retrieve the latest project.</param>
		/// <param name="runtimeManager">The runtime manager that will start/resume a project.</param>
		/// <param name="processManager">The manager of the runtime service host process.</param>
		/// <exception cref="System.ArgumentNullException">
		/// <paramref name="cache"/> is <see langword="null"/>.
		/// -or-
		/// <paramref name="runtimeManager"/> is <see langword="null"/>.
		/// </exception>
		[ImportingConstructor]
		public RunProjectMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache, IRuntimeManager runtimeManager,
			IServiceHostProcessManager processManager)
			: base(mediator, cache)
		{
			DALLETRA.Common.ArgumentValidator.CheckForNullReference(cache, "cache");
      DALLETRA.Common.ArgumentValidator.CheckForNullReference(runtimeManager, "runtimeManager");

      m_runtimeManager = runtimeManager;
			m_processManager = processManager;
      
			// F5 both runs and resumes, because one item serves both actions.
			InputGestureKey = Key.F5;

			// The initial text is set for the not-running state, before any "ProjectRunning"
			// message arrives.
			UpdateTextElements();
		}

		/// <summary>
		/// Overriden to provide an arbiter that allows a runtime process availability arbiter decorator
		/// and a run/resume project arbiter decorator to decorate the base arbiter.
		/// </summary>
		protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
		{
			// The process-availability check wraps the base arbiter and the run/resume check wraps
			// that one, so both have to pass before the command can run.
			return new OperationExecutionArbiters.CanRunOrResumeProjectArbiterDecorator(
				new OperationExecutionArbiters.RuntimeProcessAvailabilityArbiterDecorator(baseArbiter, m_processManager),
				Mediator,
				Cache);
		}

		/// <summary>
		/// Overriden to register against both the ProjectSettingsUpdated and ProjectRunning messages.
		/// </summary>
		/// <param name="registrar">The registrar to register against.</param>
		protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
		{
			base.AcquireMediatorMessageHandlerInfo(registrar);

			registrar.Add<ProjectSettingsViewModel>("ProjectSettingsUpdated", UpdateStartupData);
			registrar.Add<bool>("ProjectRunning", UpdateProjectRunning);
		}

		private void UpdateStartupData(ProjectSettingsViewModel value)
		{
			// The latest settings received win; Start reads them and expects one
			// "ProjectSettingsUpdated" message to have arrived before it is called.
			m_projectSettings = value;
		}

		private void UpdateProjectRunning(bool isRunning)
		{
			// The running flag decides whether execution resumes or starts, and it also picks the
			// header and tool tip text.
			m_isRunning = isRunning;
			UpdateTextElements();
		}

		private void UpdateTextElements()
		{
			// update text
			Header = m_isRunning ? ResourceStrings.MenuItem_ResumeProject_Name : ResourceStrings.MenuItem_RunProject_Name;

			// update tool tip
			ToolTipText = m_isRunning ? ResourceStrings.ToolTip_ResumeProject : ResourceStrings.ToolTip_RunProject;
		}

		private string m_toolTipText;

		/// <summary>
		/// Gets or sets the tool tip text.
		/// </summary>
		/// <value>The tool tip text.</value>
		public string ToolTipText
		{
			get { return m_toolTipText; }
			private set { SetProperty(ref m_toolTipText, value, () => ToolTipText); }
		}

		/// <summary>
		/// Executes the Run/Resume command.
		/// </summary>
		/// <param name="parameter">The command parameter (not used).</param>
		protected override void ExecuteCommand(object parameter)
		{
			if (m_isRunning)
				Resume();
			else
				Start();
		}

		private void Start()
		{
			// This cast expects the arbiter chain to expose a ProjectExistsArbiterDecorator; a
			// different arbiter type gives null here and then fails.
			var project = (CanExecuteCommandArbiter as OperationExecutionArbiters.ProjectExistsArbiterDecorator).Project;
			
			bool success;
			// Startup data is passed only when the settings allow it; otherwise the overload
			// without it is used.
			if (m_projectSettings.StartupDataAllowed)
				success = m_runtimeManager.Start(project,
					m_projectSettings.StartupData, m_projectSettings.EnableVisualFeedback);
			else
				success = m_runtimeManager.Start(project, m_projectSettings.EnableVisualFeedback);

			// A failed start is reported to the user through a mediator message box rather than an
			// exception.
			if (!success)
			{
				var mediatorMessage = new MessageBoxMediatorMessage(
					ResourceStrings.UIApplicationName, ResourceStrings.MessageBox_Text_FailedToStartProject);
				Mediator.NotifyColleagues<IMessageBoxMediatorMessage>("MessageBox_Error_Ok", mediatorMessage);
			}
		}

		private void Resume()
		{
			m_runtimeManager.Resume();
		}
	}
}
