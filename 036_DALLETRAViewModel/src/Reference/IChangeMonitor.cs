/*
 * Declares one parameterless ExecuteChanges operation for implementers to provide.
 */
namespace DALLETRA.ViewModel.Reference
{
    public interface IChangeMonitor
    {
        void ExecuteChanges();
    }
}
