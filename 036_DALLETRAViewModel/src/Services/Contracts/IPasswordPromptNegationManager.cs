/*
 * Takes one action to perform via PerformPromptFreeOperation, returning nothing.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IPasswordPromptNegationManager
    {
        void PerformPromptFreeOperation(Action action);
    }
}
