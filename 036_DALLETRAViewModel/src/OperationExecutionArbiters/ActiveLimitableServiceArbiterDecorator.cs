/*
 * A null-reference arbiter decorator over ILimitableService whose only change is the message key
 * it supplies. All of its gating logic comes from the generic base.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	internal class ActiveLimitableServiceArbiterDecorator : NullReferenceArbiterDecorator<ILimitableService>
	{
		public ActiveLimitableServiceArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
			: base(arbiter, mediator, cache)
		{
		}

		protected override string MessageKey
		{
			get { return "SetActiveLimitableService"; }
		}
	}
}
