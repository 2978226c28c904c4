/*
 * Each method takes an action, a path, a failure caption and a catch-all message, and returns a
 * bool.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFileActionFacilitator
    {
        bool PerformWriteAction(Action action, string path, string failureCaption, string catchAllMessage);
        bool PerformReadAction(Action action, string path, string failureCaption, string catchAllMessage);
    }
}
