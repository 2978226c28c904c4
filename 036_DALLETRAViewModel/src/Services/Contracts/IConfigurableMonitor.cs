/*
 * Exposes configurable items, whether any are unconfigured, and an event for state changes.
 */
using System;
using DALLETRA.Configuration;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IConfigurableMonitor
    {
        IConfigurable[] ConfigurableItems { get; }
        event EventHandler ConfigurableStateChanged;
        bool HasUnconfiguredItems { get; }
    }
}
