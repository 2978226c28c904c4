/*
 * Batch contract: Enter, Exit and an InBatch flag; handler subscription with low priority off by
 * default; Execute with or without feedback; and two post-batch operations.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IBatchManager
    {
        void Enter();
        void Exit();

        bool InBatch { get; }

        void Subscribe(EventHandler handler, bool lowPriority = false);
        void Unsubscribe(EventHandler handler);

        void Execute(Action action);
        void Execute(Action action, ILongOperationFeedbackProvider provider);

        void PerformUniquePostBatchOperation(Action action);
        void PostBatchReloadBreakpoints();
    }
}
