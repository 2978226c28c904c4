/*
 * Moves the selected items within the stacking order in four ways and reports whether any items
 * are selected.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IVisualOrderService
    {
        void BringSelectedItemsToFront();
        void BringSelectedItemsForward();
        void SendSelectedItemsBackward();
        void SendSelectedItemsToBack();
        bool ItemsAreSelected {get;}
    }
}
