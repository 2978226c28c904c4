/*
 * Zoom operations for a view: step in or out when allowed, jump to a factor or a rectangle, fit
 * everything, or fit the selection.
 */
using System.Windows;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IZoomable
    {
        bool CanZoomIn();
        void ZoomIn();
        bool CanZoomOut();
        void ZoomOut();
        void ZoomTo(double zoomFactor);
        void ZoomTo(Rect area);
        double ZoomFactor { get;}
        void ZoomToFit();
        bool CanZoomToSelected();
        void ZoomToSelected();
    }
}
