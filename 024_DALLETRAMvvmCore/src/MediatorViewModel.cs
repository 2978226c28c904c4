using System;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// A view model that talks through the mediator. Its handlers are gathered by
    /// AcquireMediatorMessageHandlerInfo and registered in the constructor (so overrides run before
    /// derived constructor bodies), and removed when it is discarded.
    /// </summary>
    public abstract class MediatorViewModel : ViewModelBase
    {
        protected MediatorViewModel(IMediator mediator)
        {
            if (mediator == null)
                throw new ArgumentNullException("mediator");

            Mediator = mediator;
            m_registrar = new MediatorRegistrar(mediator);
            AcquireMediatorMessageHandlerInfo(m_registrar);
            m_registrar.Register();
        }

        public IMediator Mediator { get; private set; }

        protected virtual void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
        }

        protected override void OnDiscarding()
        {
            base.OnDiscarding();
            m_registrar.Clear();
        }

        private readonly MediatorRegistrar m_registrar;
    }
}
