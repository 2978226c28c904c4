/*
 * Pairs an interruptible item with the numeric id of a thread.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference
{
    internal struct ThreadInterruptInfo
    {
        public IInterruptible Interruptible;
        public int ThreadId;
    }
}
