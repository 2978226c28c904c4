/*
 * Declares a parameterless OpenProject call with no result, reachable through
 * IServiceContainer.ProjectOpener.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IProjectOpener
    {
        void OpenProject();
    }
}
