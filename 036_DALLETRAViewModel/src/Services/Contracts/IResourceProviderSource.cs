/*
 * Returns the resource providers for a requested type T and raises ProviderAdded when a provider
 * is added.
 */
using System;
using DALLETRA.ResourceProvision;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IResourceProviderSource
    {
        IResourceProvider<T>[] GetProviders<T>();
        event EventHandler ProviderAdded;
    }
}
