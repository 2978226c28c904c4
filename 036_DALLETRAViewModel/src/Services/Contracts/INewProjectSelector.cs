/*
 * Returns new project details as object, with an overload that takes a default location.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface INewProjectSelector
    {
        object SelectNewProjectDetails();
        object SelectNewProjectDetails(string defaultLocation);
    }
}
