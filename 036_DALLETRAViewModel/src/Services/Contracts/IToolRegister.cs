/*
 * Registers tools and returns one by its type T, which must implement ITool.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IToolRegister
    {
        void Register(ITool tool);
        T GetTool<T>() where T : ITool;
    }
}
