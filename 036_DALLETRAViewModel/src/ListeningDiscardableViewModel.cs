/*
 * A mediator-driven view model that discards itself when a "Discard" message carries the same
 * object as its DiscardKey.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel
{
    public class ListeningDiscardableViewModel : MediatorViewModel
    {
        public ListeningDiscardableViewModel(IMediator mediator)
            : base(mediator)
        {
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            // Every instance registers under the same message name; the key check below picks
            // which instances act.
            registrar.Add<object>("Discard", Discard);
        }

        public object DiscardKey
        {
            get;
            set;
        }

        private void Discard(object discardKey)
        {
            // Object equality here is by reference, so a boxed value only matches the same boxed
            // instance.
            if (discardKey == DiscardKey)
            {
                Discard();
            }
        }
    }
}
