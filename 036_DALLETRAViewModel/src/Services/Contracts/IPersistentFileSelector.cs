/*
 * Declares one call that takes a description and a file extension and returns a string.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IPersistentFileSelector
    {
        string SelectFile(string description, string extension);
    }
}
