/*
 * Declares Assimilate, which takes the same OpenedProjectInfo type that IProjectStore.Load
 * returns.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IProjectAssimilator
    {
        void Assimilate(OpenedProjectInfo info);
    }
}
