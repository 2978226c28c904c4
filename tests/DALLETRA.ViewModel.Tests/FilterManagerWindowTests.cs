using Cinch;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using Xunit;

namespace DALLETRA.ViewModel.Tests
{
    public class FilterManagerWindowTests
    {
        // A focusable workspace. Its IsActive keeps the flag only: the base setter also requeries
        // WPF commands, which Mono lacks.
        private sealed class Pane : WorkspaceViewModelBase
        {
            public Pane(IMediator mediator) : base(mediator) { }
            public override bool IsActive { get; set; }
        }

        [Fact]
        public void FocusingAWorkspaceAfterANonWorkspaceDeactivatesTheEarlierWorkspace()
        {
            var mediator = new Mediator();
            var window = new FilterManagerWindowViewModel(new UnshownView(), mediator);
            var first = new Pane(mediator);
            var second = new Pane(mediator);

            // As the window's GotFocus triggers do, each passing the focused element's data context.
            window.GotFocusCommand.Execute(new EventToCommandArgs(null, first, null));
            window.GotFocusCommand.Execute(new EventToCommandArgs(null, "not a workspace", null));
            window.GotFocusCommand.Execute(new EventToCommandArgs(null, second, null));

            Assert.False(first.IsActive);
            Assert.False(first.IsActiveDocument);
            Assert.True(second.IsActive);
            Assert.True(second.IsActiveDocument);
        }
    }
}
