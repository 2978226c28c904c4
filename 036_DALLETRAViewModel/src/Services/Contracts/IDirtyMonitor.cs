/*
 * A dirty flag, a change event carrying a bool, and CanClose.
 */
using System;
using DALLETRA.Events;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IDirtyMonitor
    {
        bool IsDirty { get; }
        event EventHandler<EventArgs<bool>> IsDirtyChanged;
        bool CanClose();
    }
}
