/*
 * Picks one feature group list item from an array of candidates.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ITransferTargetSelector
    {
        FeatureGroupListItemViewModel Select(FeatureGroupListItemViewModel[] candidates);
    }
}
