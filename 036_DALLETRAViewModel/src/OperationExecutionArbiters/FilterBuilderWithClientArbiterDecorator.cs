/*
 * Arbiter decorator that adds a caller-supplied predicate to the active filter builder check:
 * execution is allowed only when the base check passes and the predicate accepts the message's
 * LimitableClient.
 */
using System;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
	internal sealed class FilterBuilderWithClientArbiterDecorator : ActiveFilterBuilderArbiterDecorator
	{
		public FilterBuilderWithClientArbiterDecorator(DALLETRA.MvvmCore.OperationExecutionArbiter arbiter,IMediator mediator, IMostRecentMessageCache cache, Predicate<object> predicate)
			: base(arbiter, mediator, cache)
		{

			ArgumentValidator.CheckForNullReference(predicate,"predicate");
			Predicate = predicate;
		
		}
		public Predicate<object> Predicate
		{
			get;
			private set;
		}

		protected override bool CanExecuteInternal(object param)
		{
			// The && short-circuits, so the predicate is never called when the base check fails.
			return base.CanExecuteInternal(param) && Predicate(Message.LimitableClient);
		}
	}
}
