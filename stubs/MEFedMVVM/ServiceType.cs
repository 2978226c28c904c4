// Stand-in for MEFedMVVM, written from DALLETRA's callers: when an exported service is available.
// Runtime, Both, Global and MefSingleton services are composed when the program runs; DesignTime and
// Both ones in a designer. Global and MefSingleton name application-wide single instances (their
// parts are marked CreationPolicy.Shared, which the container honours).
namespace MEFedMVVM.ViewModelLocator
{
    public enum ServiceType
    {
        Runtime,
        DesignTime,
        Both,
        Global,
        MefSingleton
    }
}
