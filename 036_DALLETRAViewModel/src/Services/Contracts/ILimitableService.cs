/*
 * Returns the selected limitable object from a single parameterless call.
 */
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ILimitableService
    {
        LimitableObject GetSelectedLimitable();
    }
}
