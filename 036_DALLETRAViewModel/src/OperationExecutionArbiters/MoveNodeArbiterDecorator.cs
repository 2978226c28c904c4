/*
 * Allows a node move only when the current INodeHierarchy message exists, the base decorator
 * agrees, and the hierarchy's selected item permits the configured move kind.
 */
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    internal class MoveNodeArbiterDecorator : NullReferenceArbiterDecorator<INodeHierarchy>
    {
        public MoveNodeArbiterDecorator(OperationExecutionArbiter arbiter,
                                         IMediator mediator,
                                         IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache)
        {
        }

        protected override string MessageKey
        {
            get { return "SetActiveNodeHierarchy"; }
        }

        /// <summary>
        /// If this is left at its default zero value, the bitwise test below never passes, so the
        /// move stays disabled.
        /// </summary>
        public NodeMoveOperations TargetMoveOperation { get; set; }

        protected override bool CanExecuteInternal(object param)
        {
            INodeHierarchy nh = Message;
            if (nh == null)
            {
                return false;
            }

            // Passes when the two share any bit: allowed bits 3 with target 2 gives 3 & 2 = 2,
            // which is non-zero.
            return base.CanExecuteInternal(param) && (nh.SelectedItemMoveOperations & TargetMoveOperation) != 0;
        }
    }
}
