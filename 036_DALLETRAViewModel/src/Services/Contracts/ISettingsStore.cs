/*
 * Extends the base settings store with a typed read by key that also takes a default value.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ISettingsStore : IBaseSettingsStore
    {
        T GetValue<T>(string key, T defaultValue);
    }
}
