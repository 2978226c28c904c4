using System.Linq;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    /// <summary>
    /// A abstract base class for ICommands that allow execution when a null reference to a 
    /// particular type is present.
    /// </summary>
    internal abstract class NullReferenceArbiterDecorator<T> : MediatorArbiterDecorator where T : class
    {
        /// <summary>
        /// The IMediator message key with which the T Message is associated
        /// </summary>
        protected abstract string MessageKey { get; }

        /// <summary>
        /// Constructs a new NullReferenceArbiterDecorator
        /// </summary>
        /// <param name="arbiter">The arbiter to decorate</param>
        /// <param name="mediator">The IMediator from which messages will be received</param>
        /// <param name="cache">IMostRecentMessageCache object to get most recent messages from</param>
        protected NullReferenceArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
            : base(arbiter, mediator)
        {
            // Seeds Message from the last cached message, so an arbiter created after the message
            // was sent still sees it. A null cache is tolerated and leaves Message null.
            T message;
            if (cache != null && cache.GetMostRecentMessage<T>(MessageKey, out message))
            {
                Message = message;
            }
        }

        /// <summary>
        /// Populates the passed MessageRegistrar with T message key/callback information.
        /// </summary>
        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // MessageKey is read here, during base construction. Overrides must return a constant
            // that does not depend on constructor-set fields.
            registrar.Add<T>(MessageKey, HandleMessage);
        }

        /// <summary>
        /// Gets or sets a flag indicating whether the arbiter will allow commands to execute in 
        /// the absence of a particular message
        /// </summary>
        public virtual bool CanExecuteWhenNull { get; protected set; }

        void HandleMessage(T message)
        {
            // A null message is stored as well, which clears the state.
            Message = message;
        }

        /// <summary>
        /// Gets the most recently received T message
        /// </summary>
        public T Message { get; private set; }

        /// <summary>
        /// Determines whether or not execution of the ICommand is allowed.
        /// </summary>
        /// <param name="param">The command parameter</param>
        /// <returns>A value indicating execution rights.</returns>
        protected override bool CanExecuteInternal(object param)
        {
            // Allows execution only when the presence of Message matches the flag.
            // CanExecuteWhenNull defaults to false, so by default a message must have been
            // received.
            return (CanExecuteWhenNull && Message == null) || (!CanExecuteWhenNull && Message != null);
        }
    }
}
