using System.Linq;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters {
    /// <summary>
    /// Operation aberiteur that ensures that a valid IInterruptibleService is used.
    /// </summary>
    internal class ActiveInterruptibleServiceArbiterDecorator : NullReferenceArbiterDecorator<IInterruptibleService> {
        /// <summary>
        /// Initialized the <see cref="ActiveInterruptibleServiceArbiterDecorator"/> class.
        /// </summary>
        /// <param name="arbiter">The base arbiter.</param>
        /// <param name="mediator">The mediator</param>
        /// <param name="cache">The current cache.</param>
        public ActiveInterruptibleServiceArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache) {}

        /// <summary>
        /// Gets the message key to which the <see cref="NullReferenceArbiterDecorator{TMessage}"/> listens.
        /// </summary>
        /// <value>The message key.</value>
        protected override string MessageKey {
            // The decorator only picks up messages published under this exact key, so it must
            // match the name the sender uses.
            get { return "SetActiveInterruptibleService"; }
        }

        /// <summary>
        /// Returns the selected interruptibles.
        /// </summary>
        /// <returns>An array of selected interruptibles.</returns>
        public IInterruptible[] GetSelectedinterruptibles() {
            // Read Message once so the null check and the call below use the same instance.
            var message = Message;
            if (message != null) {
                return message.GetSelectedInterruptibles();
            }

            // An empty array rather than null lets callers count or project the result without a
            // null check.
            return new IInterruptible[0];
        }

        /// <summary>
        /// Gets the interrupt behaviours of the selected interruptibles.
        /// </summary>
        /// <returns>The <see cref="IInterruptBehaviour"/> of each selected interruptible.</returns>
        public IInterruptBehaviour[] GetSelectedInterruptBehaviours() {
            // One behaviour per selected interruptible, in the same order; empty when nothing is
            // selected.
            return GetSelectedinterruptibles().Select(i => i.InterruptBehaviour).ToArray();
        }

        /// <summary>
        /// Returns a value indicating whether the command is in a state where it can be executed.
        /// </summary>
        /// <param name="param">The parameter.</param>
        /// <returns><code>true</code> if this instance can execute the specified param; otherwise,.
        /// <code>false</code></returns>
        protected override bool CanExecuteInternal(object param) {
            // The selection is only queried when the base check passes, and an empty selection
            // disables the command.
            return base.CanExecuteInternal(param) && GetSelectedinterruptibles().Length > 0;
        }
    }
}
