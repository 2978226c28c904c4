/*
 * Reports which move flags apply to the selected item, and performs a given move.
 */
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface INodeHierarchy
    {
        NodeMoveOperations SelectedItemMoveOperations { get; }
        void MoveSelectedItem(NodeMoveOperations operation);
    }
}
