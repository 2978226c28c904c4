/*
 * Declares a parameterless CreateProject call with no result, reachable through
 * IServiceContainer.ProjectCreator.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IProjectCreator
    {
        void CreateProject();
    }
}
