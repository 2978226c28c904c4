/*
 * Adds, edits or clears a filter on an ILimitable, generic over its type argument.
 */
using DALLETRA.Filters;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFilterEditor
    {
        void AddFilter<T>(ILimitable<T> limitable);
        void EditFilter<T>(ILimitable<T> limitable);
        void ClearFilter<T>(ILimitable<T> limitable);
    }
}
