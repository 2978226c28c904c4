/*
 * Declares a StartSampling and an EndSampling call for type browser data.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface ITypeBrowserDataSampler
    {
        void StartSampling();
        void EndSampling();
    }
}
