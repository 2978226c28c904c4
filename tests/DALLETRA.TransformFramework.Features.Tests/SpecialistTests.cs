using System;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Specialist;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    /// <summary>A plain class made usable as a feature through the adaptation attributes.</summary>
    [FeatureAdaptable("Greeter")]
    public class Greeter
    {
        [FeatureInput("Name")]
        public void Greet(string name)
        {
            // Copying the event to a local means a handler removed between the check and the call
            // cannot cause a null call.
            var handler = Greeted;
            if (handler != null)
                handler("hello " + name);
        }

        [FeatureOutput("Greeting", 1)]
        public event Action<string> Greeted;
    }

    public class SpecialistTests
    {
        [Fact]
        public void AdaptedFeature_TurnsMethodsIntoPlugsAndEventsIntoSockets()
        {
            var project = new DataProject<string, string>("P");
            // The plug and socket names come from the attributes, not from the member names.
            var greeter = new AdaptedFeature<Greeter>();
            project.Add(greeter);
            FromEntry(project, greeter, "Name");
            ToExit(greeter, "Greeting", project);

            Assert.Equal(new[] { "hello ada" }, Run(project, "ada"));
        }
    }
}
