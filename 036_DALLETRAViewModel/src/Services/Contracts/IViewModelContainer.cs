/*
 * Exposes the view model an object holds, typed only as object.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IViewModelContainer
    {
        object ViewModel { get; }
    }
}
