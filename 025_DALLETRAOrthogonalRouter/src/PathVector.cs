/*
 * An incoming link of a graph point: where from, and heading.
 */
namespace DALLETRA.OrthogonalRouter {
    internal class PathVector {
        public PathVector() {
        }

        public GraphPoint FromGraphPoint { get; set; }
        public CardinalDirection Direction { get; set; }
    }
}
