/*
 * Allows an operation only when the base check passes, the project is running and a
 * "ThreadsBlocked" message has reported true. When the project stops, the blocked flag is cleared,
 * so a stale true cannot carry into the next run.
 */
using System.Windows.Input;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	internal sealed class CanStepAllThreadsArbiterDecorator : ProjectIsRunningArbiterDecorator
	{
		private bool m_threadsBlocked;


		public CanStepAllThreadsArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
			: base(arbiter, mediator, cache)
		{
		}


		protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
		{
			base.AcquireMediatorMessageHandlerInfo(registrar);
			registrar.Add<bool>("ThreadsBlocked", SetThreadsBlocked);
		}

		protected override void SetProjectIsRunning(bool isRunning)
		{
			base.SetProjectIsRunning(isRunning);
			// Only a stop clears the flag; a start leaves it as it is.
			if (!isRunning)
			{
				SetThreadsBlocked(false);
			}
		}

		void SetThreadsBlocked(bool blocked)
		{
			m_threadsBlocked = blocked;
			// Asks WPF to re-query CanExecute at once, so bound controls reflect the new flag
			// without waiting for other input.
			CommandManager.InvalidateRequerySuggested();
		}

		protected override bool CanExecuteInternal(object param)
		{
			return base.CanExecuteInternal(param) && IsRunning && m_threadsBlocked;
		}
	}
}
