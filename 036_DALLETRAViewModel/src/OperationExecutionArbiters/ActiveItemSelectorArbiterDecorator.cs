/*
 * Arbiter decorator for IItemSelector references that hands its arbiter, mediator and message
 * cache to NullReferenceArbiterDecorator.
 */
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    internal sealed class ActiveItemSelectorArbiterDecorator : NullReferenceArbiterDecorator<IItemSelector>
    {
        public ActiveItemSelectorArbiterDecorator(OperationExecutionArbiter arbiter,
            DALLETRA.MvvmCore.Contracts.IMediator mediator, IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache)
        { }

        /// <summary>
        /// Supplies the base class with a fixed message key.
        /// </summary>
        protected override string MessageKey
        {
            get { return "SetActiveItemSelector"; }
        }
    }
}
