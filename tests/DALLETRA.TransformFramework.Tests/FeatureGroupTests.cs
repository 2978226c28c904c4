using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Features.Utilities;
using Xunit;

namespace DALLETRA.TransformFramework.Tests
{
    public class FeatureGroupTests
    {
        [Fact]
        public void RemovingABusyChildLeavesTheGroupIdle()
        {
            var group = new ConcreteConfigurableFeatureGroup("G");
            var worker = new Worker("W");
            group.Add(worker);
            // A busy child makes its group busy.
            worker.Work(true);
            Assert.True(group.Busy);

            // Removing the child must clear the group's busy state, not leave it stale.
            Assert.True(group.Remove(worker));

            Assert.False(group.Busy);
        }

        [Fact]
        public void ARenamedErrorSocketStaysIncludedInACopyAndCanBeExcluded()
        {
            var failer = new Failer("F");
            // The socket is looked up by its user name from here on.
            failer.GetSocket("Error").UserName = "Fault";

            var copy = failer.Clone();

            // The copy keeps the renamed error socket included.
            Assert.True(copy.IncludeErrorSocket);
            copy.IncludeErrorSocket = false;
            Assert.False(copy.IncludeErrorSocket);
            // Excluding it removes the socket under its renamed name.
            Assert.Null(copy.GetSocket("Fault"));
        }
    }
}
