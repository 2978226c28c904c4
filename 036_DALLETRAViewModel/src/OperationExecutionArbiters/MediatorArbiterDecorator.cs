using System;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Common;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    /// <summary>
    /// Provides functionality to base arbiters to register IMediator messages
    /// </summary>
    internal abstract class MediatorArbiterDecorator : ArbiterDecoratorBase, IDisposable
    {
        private IMediator m_mediator;
        private MediatorRegistrar m_registrar;

        /// <summary>
        /// Constructs a new MediatorArbiterDecorator
        /// </summary>
        /// <param name="arbiter">The arbiter to decorate</param>
        /// <param name="mediator">The IMediator for reception of registration messages</param>
        protected MediatorArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator)
            : base(arbiter)
        {
            ArgumentValidator.CheckForNullReference(mediator, "mediator");
            
            m_mediator = mediator;
            m_registrar = new MediatorRegistrar(mediator);
            // This virtual call runs during base construction, before derived constructor bodies.
            // Overrides must not rely on fields those bodies set. Register runs once, after every
            // level has added its handlers.
            AcquireMediatorMessageHandlerInfo(m_registrar);
            m_registrar.Register();
        }

        /// <summary>
        /// Populates a MediatorRegistrar with message keys and callback information
        /// </summary>
        /// <param name="registrar">The MediatorRegistrar to populate</param>
        protected virtual void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
        }

        /// <summary>
        /// Clears the mediator message registrations made by the MediatorArbiterDecorator
        /// </summary>
        public void Dispose()
        {
            // Removes the registrations from the mediator. Without this call the mediator still
            // holds the handlers of this arbiter.
            m_registrar.Clear();
        }
    }
}
