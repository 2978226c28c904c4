/*
 * Base class for menu items that move the selected node in a hierarchy. It wraps the arbiter in a
 * MoveNodeArbiterDecorator set to the subclass's move operation. Running the command asks the
 * hierarchy held by that decorator to move its selected item the same way.
 */
namespace DALLETRA.ViewModel.MenuItems
{
    using MvvmCore;
    using MvvmCore.Contracts;
    using OperationExecutionArbiters;
    using Reference;
    using Services.Contracts;

    internal abstract class MoveNodeMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        protected MoveNodeMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache) : base(mediator, cache) 
        {            
        }

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new MoveNodeArbiterDecorator(baseArbiter, Mediator, Cache) { TargetMoveOperation = TargetMoveOperation };
        }

        protected override void ExecuteCommand(object parameter)
        {
            INodeHierarchy nodeHierarchy = (CanExecuteCommandArbiter as MoveNodeArbiterDecorator).Message;
            // When the decorator holds no hierarchy, the command does nothing.
            if (nodeHierarchy != null)
            {
                nodeHierarchy.MoveSelectedItem(TargetMoveOperation);
            }
        }

        protected abstract NodeMoveOperations TargetMoveOperation
        {
            get;
        }
    }
}
