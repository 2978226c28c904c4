/*
 * Publishes the preset zoom factors and the minimum and maximum allowed.
 */
namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IZoomService
    {
        double[] ZoomFactors { get; }
        double MinimumZoomFactor { get; }
        double MaximumZoomFactor { get; }
        /// <summary>
        /// Through ref, the caller's own variable is adjusted in place rather than a new value
        /// returned.
        /// </summary>
        void CoerceZoomFactor(ref double candidateValue);
    }
}
