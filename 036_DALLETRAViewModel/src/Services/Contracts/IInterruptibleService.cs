/*
 * Returns the currently selected interruptibles as an array for callers to use.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IInterruptibleService
    {
        IInterruptible[] GetSelectedInterruptibles();
    }
}
