/*
 * Chooses a file from a directory, description, name, extension and opening flag.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFileSelector
    {
        FileSelectionResult SelectFile(string initialDirectory, string description, string fileName, string extension, bool forOpening);
    }
}
