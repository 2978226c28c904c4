/*
 * Declares a parameterless call, with no result, that changes the current project's type.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IProjectTypeChanger
    {
        void ChangeCurrentProjectType();
    }
}
