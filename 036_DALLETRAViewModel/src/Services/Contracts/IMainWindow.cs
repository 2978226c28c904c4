/*
 * Takes startup arguments and exposes two further parameterless window operations.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IMainWindow
    {
        void SetStartupArgs(string[] args);
        void AdviseOfInvalidLicence();
        void CloseProcessManagerPermanently();
    }
}
