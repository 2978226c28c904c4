/*
 * Selects all connections or all features, with one parameterless call each.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IItemSelector
    {
        void SelectAllConnections();
        void SelectAllFeatures();
    }
}
