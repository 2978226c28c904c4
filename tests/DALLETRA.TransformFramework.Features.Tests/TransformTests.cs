using System;
using System.IO;
using DALLETRA.Common;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Features.Counters;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Transforms;
using DALLETRA.TransformFramework.ResourceProviders;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;
using Point = System.Windows.Point;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class TransformTests
    {
        [Fact]
        public void Curve_CubicSplineMapsXToY()
        {
            // A natural cubic spline through (0,0), (1,1), (2,0) gives -0.5x^3 + 1.5x on [0,1].
            var project = new DataProject<double, double>("P");
            var curve = new Curve("Curve")
            {
                Provider = new CubicSplineInterpolaterProvider(),
                Points = new[] { new Point(0, 0), new Point(1, 1), new Point(2, 0) }
            };
            project.Add(curve);
            FromEntry(project, curve, "GetY");
            ToExit(curve, "Y", project);

            double y = Assert.Single(Run(project, 0.5));

            // At x = 0.5: -0.5 * 0.125 + 1.5 * 0.5 = -0.0625 + 0.75 = 0.6875.
            Assert.Equal(0.6875, y, 9);
        }

        [Fact]
        public void Curve_WithAFlatSectionMapsOnlyXToY()
        {
            // Y is 1 for both X = 1 and X = 2, so no single X belongs to it.
            var curve = new Curve("Curve")
            {
                Provider = new CubicSplineInterpolaterProvider(),
                Points = new[] { new Point(0, 0), new Point(1, 1), new Point(2, 1), new Point(3, 2) }
            };

            // The state is fixed as soon as Points is assigned; no project or run is needed.
            Assert.Equal(CurveState.YToXMappingDisabled, curve.State);
        }

        [Fact]
        public void ProjectHost_RunsASubProjectLoadedFromFile()
        {
            // The saved sub-project passes each signal on until its own counter reaches 2.
            var sub = new Project("Sub");
            var inner = new Counter("Inner") { MaxValue = 2 };
            sub.Add(inner);
            FromEntry(sub, inner, "Increment");
            ToExit(inner, "Count", sub);
            string file = Path.Combine(Path.GetTempPath(), "dalletra-017-" + Guid.NewGuid().ToString("N") + ".mi2proj");
            FileSaver.Save(sub, file, new GenericNormalisingBinaryFormatter());

            try
            {
                var project = new DataProject<int, int>("P");
                var host = new ProjectHost("Host") { Provider = new FileBasedProjectProvider { FilePath = new FilePath { Path = file } } };
                // Indexes 1, 2 and 3 reach the host, but the inner counter's maximum of 2 lets
                // only two through.
                var loop = new ForNextLoop("Loop") { From = 1, To = 3 };
                var outer = new Counter("Outer");
                project.Add(host);
                project.Add(loop);
                project.Add(outer);
                // Load is wired before Start, so the sub-project is in place before any index
                // reaches Entry.
                FromEntry(project, host, "Load");
                FromEntry(project, loop, "Start");
                Join(loop, "Index", host, "Entry");
                Join(host, "Exit", outer, "Increment");
                ToExit(outer, "Count", project);

                // Outer counts each signal from Exit, giving 1 and 2; the third index produces
                // nothing.
                Assert.Equal(new[] { 1, 2 }, Run(project, 0));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
