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
                Assert.True(session.WaitFor(3).Length >= 3);

                session.Send(false);
                Thread.Sleep(100);
                int stopped = session.WaitFor(0).Length;
                Thread.Sleep(200);
                Assert.Equal(stopped, session.WaitFor(0).Length);

                session.Send(true);
                Assert.True(session.WaitFor(stopped + 2).Length >= stopped + 2);
            }
        }
    }
}
