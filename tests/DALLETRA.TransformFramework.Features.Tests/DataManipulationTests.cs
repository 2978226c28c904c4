using DALLETRA.TransformFramework.Features.DataManipulation;
using DALLETRA.TransformFramework.Features.Projects;
using Xunit;
using static DALLETRA.TransformFramework.Features.Tests.ProjectRunner;

namespace DALLETRA.TransformFramework.Features.Tests
{
    public class DataManipulationTests
    {
        [Fact]
        public void Converter_OrOnFailureThePropertyOfTheInput()
        {
            // Text that converts to an int goes out as the number; other text goes to Failed, whose
            // Length the property getter reads.
            var project = new DataProject<string, object>("P");
            var converter = new Converter<string, int>("Convert");
            var getter = new PropertyGetter<string, int>("Length") { PropertyName = "Length" };
            project.Add(converter);
            project.Add(getter);
            FromEntry(project, converter, "Convert");
            ToExit(converter, "Out", project);
            Join(converter, "Failed", getter, "Input");
            ToExit(getter, "PropertyValue", project);

            Assert.Equal(new object[] { 42, 5 }, Run(project, "42", "forty").ToArray());
        }
    }
}
