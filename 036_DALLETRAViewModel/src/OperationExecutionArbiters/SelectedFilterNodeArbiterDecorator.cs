/*
 * Allows an operation only when the current filter builder message exists, the base filter-builder
 * checks pass, and that builder has a selected node.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    internal class SelectedFilterNodeArbiterDecorator : ActiveFilterBuilderArbiterDecorator
    {
        public SelectedFilterNodeArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
        {
        }

        protected override bool CanExecuteInternal(object param)
        {
            IFilterBuilder message = base.Message;

            // A null message returns false before the base check is consulted.
            if (message == null)
                return false;

            return base.CanExecuteInternal(param) && message.HasSelectedNode;
        }
    }
}
