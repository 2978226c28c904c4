/*
 * SelectFolder returns a bool and passes the chosen path through an out parameter.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IFolderSelector
    {
        bool SelectFolder(string initialPath, string actionDescription, out string selectedPath);
    }
}
