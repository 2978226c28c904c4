/*
 * Returns whether a toolbar, identified by a string key, is visible.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IToolbarStatePersister
    {
        bool IsVisible(string toolbarKey);
    }
}
