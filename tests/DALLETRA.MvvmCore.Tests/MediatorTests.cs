using System;
using System.Collections.Generic;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using Xunit;

namespace DALLETRA.MvvmCore.Tests
{
    public class MediatorTests
    {
        private sealed class ListeningViewModel : MediatorViewModel
        {
            public readonly List<string> Received = new List<string>();

            public ListeningViewModel(IMediator mediator) : base(mediator) { }

            protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
            {
                // Calling the base keeps whatever handlers it registers.
                base.AcquireMediatorMessageHandlerInfo(registrar);
                registrar.Add<string>("TextChanged", Received.Add);
            }
        }

        [Fact]
        public void ViewModelHearsItsKeyUntilDiscarded()
        {
            var mediator = new Mediator();
            var vm = new ListeningViewModel(mediator);

            mediator.NotifyColleagues("TextChanged", "a");
            mediator.NotifyColleagues("OtherKey", "b");
            // Discard removes the handlers, so "c" is not received.
            vm.Discard();
            mediator.NotifyColleagues("TextChanged", "c");

            Assert.Equal(new[] { "a" }, vm.Received);
        }

        [Fact]
        public void UntypedMessageReachesTypedHandlerAndWrongTypeThrows()
        {
            var mediator = new Mediator();
            string got = "unset";
            mediator.RegisterHandler<string>("k", s => got = s);

            mediator.NotifyColleagues("k", (object)"text");
            Assert.Equal("text", got);
            // null reaches a handler typed on string as null.
            mediator.NotifyColleagues("k", null);
            Assert.Null(got);
            // A value of the wrong type throws rather than being skipped.
            Assert.Throws<InvalidCastException>(() => mediator.NotifyColleagues("k", 5));
        }

        [Fact]
        public void UnregisterDuringDeliveryTakesEffectFromNextMessage()
        {
            var mediator = new Mediator();
            int first = 0, second = 0;
            Action<object> secondHandler = o => second++;
            // The first handler unregisters the second while the first message is being delivered.
            mediator.RegisterHandler<object>("k", o => { first++; mediator.UnregisterHandler("k", secondHandler); });
            mediator.RegisterHandler("k", secondHandler);

            mediator.NotifyColleagues<object>("k", null);
            mediator.NotifyColleagues<object>("k", null);

            // The second handler still gets the first message but not the next, so second is 1
            // while first is 2.
            Assert.Equal(2, first);
            Assert.Equal(1, second);
        }
    }
}
