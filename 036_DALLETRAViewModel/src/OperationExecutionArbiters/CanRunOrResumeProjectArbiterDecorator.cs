/*
 * Adds run-state gating to the base check: "ProjectRunning" and "ThreadsBlocked" mediator messages
 * update two flags and prompt WPF to re-query commands, so execution is allowed while stopped, or
 * while running with threads blocked.
 */
namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	internal sealed class CanRunOrResumeProjectArbiterDecorator :
		ProjectExistsArbiterDecorator
	{
		private bool						m_isRunning;
		private bool						m_threadsBlocked;


		public CanRunOrResumeProjectArbiterDecorator
			(
			MvvmCore.OperationExecutionArbiter arbiter,
			MvvmCore.Contracts.IMediator mediator,
			Services.Contracts.IMostRecentMessageCache cache
			) : base (arbiter, mediator, cache)
		{ }

		protected override void AcquireMediatorMessageHandlerInfo (MvvmCore.MediatorRegistrar registrar)
		{
			base.AcquireMediatorMessageHandlerInfo (registrar);
			registrar.Add<bool> ("ProjectRunning", SetProjectRunning);
			registrar.Add<bool> ("ThreadsBlocked", SetThreadsBlocked);
		}

		private void SetProjectRunning (bool isRunning)
		{
			m_isRunning = isRunning;
			// Stopping clears the blocked flag, so a stale true cannot carry into the next run.
			if (!isRunning)
				SetThreadsBlocked (false);
		}

		private void SetThreadsBlocked (bool blocked)
		{
			m_threadsBlocked = blocked;
			// To use CommandManager.InvalidateRequerySuggested, WPF must
			// be active:
			System.Windows.Input.CommandManager.InvalidateRequerySuggested ();
		}

		protected override bool CanExecuteInternal (object param)
		{
			// Equivalent to not running or blocked; running with unblocked threads yields false.
			return
				base.CanExecuteInternal (param) &&
					((m_isRunning && m_threadsBlocked) || !m_isRunning);
		}
	}
}
