/*
 * Names a connection line segment's orientation: none, vertical or horizontal.
 */
namespace DALLETRA.ViewModel.Visuals
{
    public enum ConnectionLineSegmentOrientation
    {
        None,
        Vertical,
        Horizontal
    }
}
