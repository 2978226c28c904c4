/*
 * A type source of composite filters that can also Save.
 */
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ICompositeFilterSource : ITypeSource<CompositeFilter>
    {
        void Save();
    }
}
