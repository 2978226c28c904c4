/*
 * Declares one yes-or-no query, IsBlocking, asked of a transform framework IInterruptible.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IPausedThreadMonitor
    {
        bool IsBlocking(IInterruptible interruptible);
    }
}
