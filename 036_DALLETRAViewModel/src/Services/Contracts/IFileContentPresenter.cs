/*
 * Declares Show, which receives a file path whose content is to be presented.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFileContentPresenter
    {
        void Show(string filePath);
    }
}
