/*
 * One candidate placement: its top-left point, whether it covers the point it should sit beside,
 * whether it lies on the requested side, and its centre's distance to that point.
 */
using System.Windows;

namespace DALLETRA.OrthogonalRouter {
    internal struct LocateResult {
        public LocateResult(Point point, bool occludesTarget, bool satisfiesAdjacencyRequirement, double distance)
            : this() {
            Point = point;
            OccludesTarget = occludesTarget;
            SatisfiesAdjacencyRequirement = satisfiesAdjacencyRequirement;
            Distance = distance;
        }

        public Point Point { get; private set; }
        public bool OccludesTarget { get; set; }
        public bool SatisfiesAdjacencyRequirement { get; private set; }
        public double Distance { get; private set; }
    }
}
