/*
 * Holds a requested zoom factor and horizontal and vertical scroll offsets.
 */
namespace DALLETRA.ViewModel.Reference
{
    public struct PanAndZoomInfo
    {
        public double TargetZoomFactor { get; set; }
        public double TargetHorizontalScrollOffset { get; set; }
        public double TargetVerticalScrollOffset { get; set; }
    }
}
