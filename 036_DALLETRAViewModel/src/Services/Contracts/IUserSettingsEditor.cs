/*
 * Declares a parameterless Open call for the user settings editor.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IUserSettingsEditor
    {
        void Open();
    }
}
