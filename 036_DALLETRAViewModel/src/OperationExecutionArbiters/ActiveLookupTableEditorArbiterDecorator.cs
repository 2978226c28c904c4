/*
 * Specializes the null-reference arbiter decorator for ILookupTableEditor values, adding nothing
 * but the message key it passes to the base class along with the mediator and message cache.
 */
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    internal sealed class ActiveLookupTableEditorArbiterDecorator : NullReferenceArbiterDecorator<ILookupTableEditor>
    {
        public ActiveLookupTableEditorArbiterDecorator(OperationExecutionArbiter arbiter,
                                                        IMediator mediator,
                                                        IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache)
        {
        }

        /// <summary>
        /// The base class receives this fixed key; no other behaviour of the base class is
        /// overridden here.
        /// </summary>
        protected override string MessageKey
        {
            get { return "SetActiveLookupTableEditor"; }
        }
    }
}
