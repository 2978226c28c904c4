using System.ComponentModel.Composition.Hosting;
using DALLETRA.MvvmCore.Contracts;
using Xunit;

namespace DALLETRA.MvvmCore.Tests
{
    public class ExportTests
    {
        [Fact]
        public void ContainerGivesOneMediatorAndAnUndoManagerPerImporter()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(Mediator), typeof(UndoRedo.UndoManager)));

            // Mediator is exported as one shared instance, while UndoManager gives each import its
            // own.
            Assert.Same(container.GetExportedValue<IMediator>(), container.GetExportedValue<IMediator>());
            Assert.NotSame(container.GetExportedValue<IUndoManager>(), container.GetExportedValue<IUndoManager>());
        }
    }
}
