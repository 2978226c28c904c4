/*
 * Returns an IProject from a single parameterless SelectAndCreate call to the coordinator.
 */
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface INewProjectCoordinator
    {
        IProject SelectAndCreate();
    }
}
