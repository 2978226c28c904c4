/*
 * Declares a parameterless Initiate call, with no result, for starting a search.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ISearchInitiator
    {
        void Initiate();
    }
}
