/*
 * Maps model objects to their view models, with a typed try-get lookup and a clear.
 */
using System.Windows;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IViewModelCache
    {
        void Add(object model, object viewModel);
        bool TryGetViewModel<T>(object model, out T viewModel);
        void Clear();
    }
}
