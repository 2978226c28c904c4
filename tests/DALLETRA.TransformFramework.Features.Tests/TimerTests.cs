using System.Threading;
using DALLETRA.TransformFramework.Features.Counters;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Timers;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class TimerTests
    {
        [Fact]
        public void Clock_TicksWhileEnabled_StopsWhenDisabled_AndRestarts()
        {
            var project = new DataProject<bool, int>("P");
            var clock = new Clock("Clock") { Interval = 20, IncludeEnablePlug = true };
            var counter = new Counter("Counter");
            project.Add(clock);
            project.Add(counter);
            FromEntry(project, clock, "Enable");
            Join(clock, "Fired", counter, "Increment");
            ToExit(counter, "Count", project);

            using (var session = new Session<bool, int>(Load(project)))
            {
                session.Send(true);
                // More ticks than asked for may already have arrived, hence >=.
                Assert.True(session.WaitFor(3).Length >= 3);

                session.Send(false);
                // Ticks that elapsed before the disable may still arrive on their own threads:
                // wait (bounded) until the count holds for 100 ms.
                int stopped = -1;
                // The loop ends once a 100 ms sleep leaves the count unchanged, or after 30 rounds
                // (about 3 s).
                for (int i = 0; i < 30 && stopped != session.WaitFor(0).Length; i++)
                {
                    stopped = session.WaitFor(0).Length;
                    Thread.Sleep(100);
                }
                // A further 200 ms must add nothing before the clock counts as stopped.
                Thread.Sleep(200);
                Assert.Equal(stopped, session.WaitFor(0).Length);

                session.Send(true);
                // The counter is not reset, so re-enabling must bring the count at least two past
                // where it stopped.
                Assert.True(session.WaitFor(stopped + 2).Length >= stopped + 2);
            }
        }
    }
}
