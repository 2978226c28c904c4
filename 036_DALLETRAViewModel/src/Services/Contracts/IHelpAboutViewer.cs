/*
 * Declares a single parameterless Show operation for implementers to provide.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IHelpAboutViewer
    {
        void Show();
    }
}
