/*
 * Edit takes a composite pause behaviour view model and returns a bool.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ICompositePauseBehaviourEditor
    {
        bool Edit(CompositePauseBehaviourViewModel viewModel);
    }
}
