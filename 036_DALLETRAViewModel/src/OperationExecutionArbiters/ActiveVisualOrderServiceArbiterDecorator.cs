/*
 * Allows a command only when the base arbiter permits it, a visual order service is present as the
 * message, and that service reports selected items.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    /// <summary>
    /// Specialized <see cref="NullReferenceArbiterDecorator"/> to disable or enable the ActivateVisualOrderService commad based
    /// on <see cref="Services.Contracts.IVisualOrderService.ItemsAreSelected"/>.
    /// </summary>
    internal sealed class ActiveVisualOrderServiceArbiterDecorator: 
        NullReferenceArbiterDecorator<Services.Contracts.IVisualOrderService>
    {
        public ActiveVisualOrderServiceArbiterDecorator(
			OperationExecutionArbiter arbiter, 
			IMediator mediator,
			IMostRecentMessageCache cache) : base(arbiter, mediator, cache) { }

        protected override string MessageKey
        {
            get { return "SetActiveVisualOrderService"; }
        }

        protected override bool CanExecuteInternal(object param)
        {
            // Reading Message once keeps the null check and the ItemsAreSelected read on the same
            // instance.
            var visualOrderService = Message;
            // Short-circuit order matters: the null test must come before ItemsAreSelected, or a
            // missing service would throw instead of returning false.
            return base.CanExecuteInternal(param) && 
                   visualOrderService != null && 
				   visualOrderService.ItemsAreSelected;
        }
    }
}
