/*
 * String-keyed settings: typed reads of current and default values, typed writes, and a
 * ValueChanged event carrying a string.
 */
using System;
using DALLETRA.Events;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IBaseSettingsStore
    {
        T GetValue<T>(string key);
        T GetDefaultValue<T>(string key);
        void SetValue<T>(string key, T value);
        event EventHandler<EventArgs<string>> ValueChanged;
    }
}
