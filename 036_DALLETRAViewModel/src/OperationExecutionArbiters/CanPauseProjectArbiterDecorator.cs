/*
 * Gates an operation on the base running-project check plus two flags. The flags are set from the
 * "ProjectRunning" and "ProjectPaused" mediator messages.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	internal sealed class CanPauseProjectArbiterDecorator : ProjectIsRunningArbiterDecorator
	{
		private bool m_isRunning;
		private bool m_isPaused;


		public CanPauseProjectArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
			: base(arbiter, mediator, cache)
		{
		}


		protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
		{
			// Calling the base first keeps its own registrations alongside the two added here.
			base.AcquireMediatorMessageHandlerInfo(registrar);
			registrar.Add<bool>("ProjectRunning", SetProjectRunning);
			registrar.Add<bool>("ProjectPaused", SetProjectPaused);
		}

		private void SetProjectRunning(bool isRunning)
		{
			m_isRunning = isRunning;
		}

		private void SetProjectPaused(bool isPaused)
		{
			m_isPaused = isPaused;
		}

		protected override bool CanExecuteInternal(object param)
		{
			// Both flags start false, so the result is false until a "ProjectRunning" message with
			// true has arrived and no later "ProjectPaused" true has.
			return base.CanExecuteInternal(param) && m_isRunning && !m_isPaused;
		}
	}
}
