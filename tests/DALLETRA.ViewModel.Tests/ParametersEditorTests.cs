using System.Linq;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Features.DataManipulation;
using DALLETRA.TransformFramework.Features.Projects;
using DALLETRA.TransformFramework.Features.Synchronisation;
using DALLETRA.TypeEditor.Wpf;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class ParametersEditorTests
    {
        [Fact]
        public void TypedValueReachesTheProjectParameterAsItsType()
        {
            var project = new Project("P");
            var parameter = new EditableGate<int>();
            var initialiser = new ParameterInitialiser();
            project.Add(parameter);
            project.Add(initialiser);

            // As the parameters dialog opener does: the dialog edits a refreshed clone, kept on OK.
            initialiser.ParameterCollection.Refresh();
            var clone = initialiser.ParameterCollection.Clone();
            var editor = new ParametersEditorViewModel(new TypeEditorSource(), new UnshownView(), new Mediator());
            editor.SetCollection(clone);
            var item = editor.Parameters.Single();

            item.ParameterValue = "42";
            // "forty-two" does not convert to int, so the value stays 42, as asserted below.
            item.ParameterValue = "forty-two";
            // The clone is put back before Commit, as when the dialog is closed with OK.
            initialiser.ParameterCollection = clone;
            clone.Commit();

            Assert.Equal(42, item.ParameterValue);
            Assert.False(item.UseDefaultValue);
            // Commit pushes the typed value into the gate itself.
            Assert.Equal(42, parameter.ParameterValue);
        }
    }
}
