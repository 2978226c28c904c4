/*
 * Declares one parameterless AutoLayout operation for implementers to provide.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IAutoLayout
    {
        void AutoLayout();
    }
}
