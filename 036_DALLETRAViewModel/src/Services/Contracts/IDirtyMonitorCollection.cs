/*
 * Registers dirty monitors and offers its own CanClose check.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IDirtyMonitorCollection
    {
        void Register(IDirtyMonitor monitor);
        bool CanClose();
    }
}
