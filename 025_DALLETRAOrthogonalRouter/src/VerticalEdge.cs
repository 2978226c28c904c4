/*
 * Vertical counterpart of HorizontalEdge: a fixed X with a span from Y1 to Y2.
 */
namespace DALLETRA.OrthogonalRouter
{
    internal struct VerticalEdge
    {
        public int X;
        public int Y1, Y2;
    }
}
