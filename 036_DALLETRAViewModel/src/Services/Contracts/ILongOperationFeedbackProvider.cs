/*
 * Feedback for a long operation: a delay, a name and percent complete with change events, plus
 * IsCancellable and Cancel.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ILongOperationFeedbackProvider
    {
        int Delay { get; }
        string OperationName { get; }
        double PercentComplete { get; }
        bool IsCancellable { get; }
        void Cancel();

        event EventHandler OperationNameChanged;
        event EventHandler PercentCompleteChanged;
    }
}
