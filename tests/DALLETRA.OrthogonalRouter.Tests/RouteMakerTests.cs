using System.Linq;
using System.Windows;
using DALLETRA.OrthogonalRouter;
using Xunit;

namespace DALLETRA.OrthogonalRouter.Tests
{
    public class RouteMakerTests
    {
        [Fact]
        public void RouteAroundObstacleIsOrthogonalAndAvoidsIt()
        {
            // The obstacle spans x 100 to 150 and y 0 to 200, so it blocks the straight line from
            // start to end along y = 100.
            var obstacle = new Rect(100, 0, 50, 200);
            var start = new Point(50, 100);
            var end = new Point(250, 100);
            var maker = new RouteMaker();
            // The graph is built from the obstacles and the points to be joined before any route
            // is asked for.
            maker.CreateOrthogonalVisibilityGraph(new[] { obstacle }, new[] { start, end });

            var route = maker.CreateRoute(start, end);

            Assert.Equal(start, route.First());
            Assert.Equal(end, route.Last());
            for (int i = 1; i < route.Length; i++)
            {
                var a = route[i - 1];
                var b = route[i];
                Assert.True(a.X == b.X || a.Y == b.Y, "segment is not orthogonal");
                var segment = new Rect(a, b);
                // The test rectangle is inset by 1 on each side, so a segment running along the
                // obstacle's edge does not count as crossing it.
                Assert.False(segment.IntersectsWith(new Rect(101, 1, 48, 198)), "segment crosses the obstacle");
            }
        }
    }
}
