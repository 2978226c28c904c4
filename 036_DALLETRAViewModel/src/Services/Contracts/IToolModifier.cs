/*
 * Takes a tool and returns a modified tool.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IToolModifier
    {
        ITool GetModifiedTool(ITool tool);
    }
}
