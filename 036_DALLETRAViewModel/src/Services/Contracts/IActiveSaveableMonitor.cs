/*
 * Save state and name, Save and SaveAs, and a StateChanged event for listeners.
 */
using System;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IActiveSaveableMonitor
    {
        bool CanSave { get; }
        string SaveName { get; }
        void Save();
        void SaveAs();

        event EventHandler StateChanged;
    }
}
