using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using Xunit;

namespace DALLETRA.MvvmCore.Tests
{
    public class CommandTests
    {
        [Fact]
        public void RelayCommandPassesParameterAndAsksCanExecute()
        {
            object executedWith = null;
            // The second delegate decides CanExecute; without one, CanExecute is always true.
            var command = new RelayCommand(p => executedWith = p, p => p is int);

            command.Execute(3);

            Assert.Equal(3, executedWith);
            Assert.True(command.CanExecute(1));
            Assert.False(command.CanExecute("x"));
            Assert.True(new RelayCommand(p => { }).CanExecute(null));
        }

        private sealed class PositiveArbiter : ArbiterDecoratorBase
        {
            public PositiveArbiter(OperationExecutionArbiter arbiter) : base(arbiter) { }
            protected override bool CanExecuteInternal(object param) { return param is int && (int)param > 0; }
        }

        private sealed class CountingMenuItem : MenuItemViewModelBase
        {
            public int Executed;
            public CountingMenuItem(IMediator mediator) : base(mediator) { }
            /// <summary>
            /// The item's command asks this decorator, which refuses anything that is not a
            /// positive int.
            /// </summary>
            protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter) { return new PositiveArbiter(baseArbiter); }
            protected override void ExecuteCommand(object parameter) { Executed++; }
        }

        [Fact]
        public void MenuItemCommandIsGatedByItsArbiter()
        {
            var item = new CountingMenuItem(new Mediator());

            // 2 passes the decorator and -1 does not.
            Assert.True(item.Command.CanExecute(2));
            Assert.False(item.Command.CanExecute(-1));
            item.Command.Execute(2);
            Assert.Equal(1, item.Executed);
        }
    }
}
