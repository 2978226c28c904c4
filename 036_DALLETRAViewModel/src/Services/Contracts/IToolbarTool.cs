/*
 * A tool placed on a toolbar, adding a name, an image name and an integer sequence.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IToolbarTool : ITool
    {
        string Name { get; }
        string ImageName { get; }
        int Sequence { get; }
    }
}
