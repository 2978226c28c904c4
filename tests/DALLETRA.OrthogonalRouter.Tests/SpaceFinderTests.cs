using System.Windows;
using DALLETRA.OrthogonalRouter;
using Xunit;

namespace DALLETRA.OrthogonalRouter.Tests
{
    public class SpaceFinderTests
    {
        [Fact]
        public void BoxGoesFlushBesideThePointWhenThatSpotIsFree()
        {
            var finder = new SpaceFinder { DistanceTariff = 1, SatisfiesAdjacencyRequirementTariff = 100 };
            var obstacles = new[] { new Rect(0, 0, 100, 100) };

            Point location = finder.Locate(new Size(40, 20), new Point(100, 50), Adjacency.ToRight, obstacles);

            // The result is the box's top-left corner: x = 100 puts it against the obstacle's
            // right edge, and y = 50 - 20 / 2 = 40 centres it on the point.
            Assert.Equal(new Point(100, 40), location);
        }
    }
}
