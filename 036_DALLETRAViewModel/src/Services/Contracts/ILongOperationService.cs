/*
 * Runs an action with or without a feedback provider, and has Enter and Exit.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ILongOperationService
    {
        void Invoke(Action action);
        void Invoke(Action action, ILongOperationFeedbackProvider provider);
        void Enter();
        void Exit();
    }
}
