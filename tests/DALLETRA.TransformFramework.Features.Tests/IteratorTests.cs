using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features.Counters;
using DALLETRA.TransformFramework.Features.Projects;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class IteratorTests
    {
        [Fact]
        public void ForNextLoop_CountsDownInSteps()
        {
            var project = new DataProject<int, int>("P");
            var loop = new ForNextLoop("Loop") { From = 10, Step = -3 };
            project.Add(loop);
            FromEntry(project, loop, "To");
            // To is wired before Start, so the bound is set when the loop begins.
            FromEntry(project, loop, "Start");
            ToExit(loop, "Index", project);

            // Counting from 10 in steps of -3 down to 0 gives 10, 7, 4, 1. The next value, -2,
            // passes To and is not sent.
            Assert.Equal(new[] { 10, 7, 4, 1 }, Run(project, 0));
        }

        [Fact]
        public void ContinuousLoop_StartsAgainAfterAbortAndReset()
        {
            // The loop counts to 3, then is aborted; after a reset the next Start counts again.
            var project = new DataProject<int, int>("P");
            var loop = new ContinuousLoop("Loop");
            var counter = new Counter("Counter") { MaxValue = 3 };
            project.Add(loop);
            project.Add(counter);
            FromEntry(project, loop, "Start");
            Join(loop, "Out", counter, "Increment");
            ToExit(counter, "Count", project);

            using (var session = new Session<int, int>(Load(project, false)))
            using (new SocketSignalHandler(counter.GetSocket("MaxReached"), loop.Abort))
            {
                session.Send(0);
                // Both the loop and the counter are reset. The second 1, 2, 3 shows the count
                // starting again from zero.
                loop.Reset();
                counter.Reset();
                session.Send(0);

                Assert.Equal(new[] { 1, 2, 3, 1, 2, 3 }, session.Outputs);
            }
        }
    }
}
