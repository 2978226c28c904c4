/*
 * Declares one call that returns the SearchScope options that apply at the moment.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ISearchScopeAssessor
    {
        SearchScope GetSearchScopeOptions();
    }
}
