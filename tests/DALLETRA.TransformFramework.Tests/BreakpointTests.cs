using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using DALLETRA.Events;
using DALLETRA.Filters;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.InterruptBehaviours;
using DALLETRA.TransformFramework.Server;
using Xunit;

namespace DALLETRA.TransformFramework.Tests
{
    public class BreakpointTests
    {
        [Fact]
        public void ABreakpointPausesTheThreadWhichStepsToTheNextSocketShowsItsDataAndResumes()
        {
            var project = new DataProject<int, int>("P");
            var doubler = new Doubler("D");
            project.Add(doubler);
            Assert.True(project.Input.Connect(doubler.GetPlug("I")));
            Assert.True(doubler.GetSocket("O").Connect(project.Output));
            var output = (IInterruptible)doubler.GetSocket("O");
            ((IInterruptible)project.Input).InterruptBehaviour = new PauseBehaviour();

            var blocked = new BlockingCollection<InterruptibleEventInfo>();
            EventHandler<EventArgs<InterruptibleEventInfo>> onBlocked = (s, e) => blocked.Add(e.Data);
            // The handler is added before registering so no pause is missed. The event is static,
            // so finally removes the handler.
            InterruptManager.InterruptBlocked += onBlocked;
            project.RegisterInterruptManagers();
            int received = 0;
            var done = new ManualResetEvent(false);
            try
            {
                using (new SocketDataHandler<int>(project.ExitPoint, d => { received = d; done.Set(); }))
                {
                    // The send blocks at the breakpoint, so it runs on its own thread while this
                    // thread drives the interrupt manager.
                    new Thread(() => ((IDataPlug<int>)project.EntryPoint).Receive(5)) { IsBackground = true }.Start();

                    // Paused at the project's input with the entered value.
                    InterruptibleEventInfo first;
                    Assert.True(blocked.TryTake(out first, 5000));
                    Assert.Same(project.Input, first.HierarchicalComponent);
                    // Paused data is read per thread id, as a string.
                    Assert.Equal("5", ((IInterruptible)project.Input).GetData(first.ThreadId).Value);

                    // A step runs the thread on to the next socket, where it pauses again.
                    InterruptManager.StepAll();
                    InterruptibleEventInfo second;
                    Assert.True(blocked.TryTake(out second, 5000));
                    Assert.Same(output, second.HierarchicalComponent);
                    // 5 doubled is 10 at the output.
                    Assert.Equal("10", output.GetData(second.ThreadId).Value);

                    // The paused value is changed before the thread resumes.
                    Assert.True(output.SetData(second.ThreadId, new string[0], "7").Succeeded);
                    // Setting "7" replaced the 10, so the exit receives 7 rather than 10.
                    InterruptManager.ResumeAll();
                    Assert.True(done.WaitOne(5000));
                }
            }
            finally
            {
                InterruptManager.InterruptBlocked -= onBlocked;
                // Deregistering in finally means a failed assertion leaves no managers registered
                // for later tests.
                project.DeregisterInterruptManagers();
            }

            Assert.Equal(7, received);
            // Nothing pauses again after the resume; the exit is reached without another block.
            Assert.False(blocked.Any());
        }

        [Fact]
        public void AThreadResumedByABlockedSubscriberContinues()
        {
            var project = new DataProject<int, int>("P");
            var doubler = new Doubler("D");
            project.Add(doubler);
            Assert.True(project.Input.Connect(doubler.GetPlug("I")));
            Assert.True(doubler.GetSocket("O").Connect(project.Output));
            ((IInterruptible)project.Input).InterruptBehaviour = new PauseBehaviour();

            // The handler resumes from inside the blocked notification. Receive runs on this
            // thread, so a deadlock would hang the test.
            EventHandler<EventArgs<InterruptibleEventInfo>> onBlocked = (s, e) => InterruptManager.ResumeAll();
            InterruptManager.InterruptBlocked += onBlocked;
            project.RegisterInterruptManagers();
            int received = 0;
            try
            {
                using (new SocketDataHandler<int>(project.ExitPoint, d => received = d))
                    ((IDataPlug<int>)project.EntryPoint).Receive(5);
            }
            finally
            {
                InterruptManager.InterruptBlocked -= onBlocked;
                project.DeregisterInterruptManagers();
            }

            Assert.Equal(10, received);
        }

        [Fact]
        public void AHitCountBreakpointPausesOnlyOnMultiplesOfItsThreshold()
        {
            var behaviour = new HitCountPauseBehaviour
            {
                HitCountCondition = HitCountPauseBehaviour.HitCountMode.MultipleOf,
                HitCountThreshold = 2
            };
            bool expired;

            // Four hits with a threshold of 2: the 2nd and 4th pause, and counting starts at the
            // first hit.
            var results = Enumerable.Range(0, 4).Select(i => behaviour.Test(out expired)).ToArray();

            Assert.Equal(new[] { false, true, false, true }, results);
        }

        [Fact]
        public void AConditionalBreakpointPausesOnlyForDataPassingItsFilter()
        {
            var behaviour = new ConditionalPauseBehaviour<int>(new GreaterThan<int>(10));
            bool expired;

            // 10 is not greater than 10.
            Assert.False(behaviour.Test(10, out expired));
            Assert.True(behaviour.Test(11, out expired));
            // The string "11" is not converted for the filter, so it does not pause.
            Assert.False(behaviour.Test("11", out expired));
            // With no data there is nothing to filter, so the breakpoint does not pause.
            Assert.False(behaviour.Test(out expired));
        }
    }
}
