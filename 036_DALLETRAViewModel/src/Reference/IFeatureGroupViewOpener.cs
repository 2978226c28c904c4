/*
 * Declares one parameterless operation that opens the selected feature group view.
 */
namespace DALLETRA.ViewModel.Reference
{
    public interface IFeatureGroupViewOpener
    {
        void OpenSelectedFeatureGroupView();
    }
}
