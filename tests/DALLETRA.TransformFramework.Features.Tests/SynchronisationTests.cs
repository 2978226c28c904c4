using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Synchronisation;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class SynchronisationTests
    {
        [Fact]
        public void Lock_StopsAGateFeedingBackIntoItself()
        {
            // The value waits in the gate; the lock triggers it, and the gate's output loops back
            // into the lock, which the lock refuses while it is still held on this thread.
            var project = new DataProject<int, int>("P");
            var gate = new Gate<int>("Gate");
            var @lock = new Lock("Lock");
            project.Add(gate);
            project.Add(@lock);
            FromEntry(project, gate, "DataIn");
            FromEntry(project, @lock, "In");
            Join(@lock, "Out", gate, "Trigger");
            ToExit(gate, "DataOut", project);
            Join(gate, "DataOut", @lock, "In");

            Assert.Equal(new[] { 5, 6 }, Run(project, 5, 6));
        }
    }
}
