// Stand-in for MEFedMVVM, written from DALLETRA's callers: when an exported service is available.
// This stand-in composes for the running program only, so every kind is composed alike. Global and
// MefSingleton name application-wide single instances (their parts are marked
// CreationPolicy.Shared, which the container honours).
namespace MEFedMVVM.ViewModelLocator
{
    public enum ServiceType
    {
        Runtime,
        Both,
        Global,
        MefSingleton
    }
}
