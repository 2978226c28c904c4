/*
 * Opens and closes a service host process and reports whether the service is available, raising an
 * event whose args carry the new bool state.
 */
using System;
using DALLETRA.Events;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IServiceHostProcessManager
    {
        void Open();
        void Close();
        bool ServiceAvailable { get; }
        event EventHandler<EventArgs<bool>> ServiceAvailabilityChanged;
    }
}
