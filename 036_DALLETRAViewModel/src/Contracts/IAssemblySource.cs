using System.Reflection;

namespace DALLETRA.ViewModel.Contracts
{
    public interface IAssemblySource
    {
        Assembly[] Load();
    }
}
