/*
 * An arbiter decorator over IFilterEditor, built on the null-reference decorator. It adds nothing
 * except the mediator message key below.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    internal class ActiveFilterEditorArbiterDecorator : NullReferenceArbiterDecorator<Services.Contracts.IFilterEditor>
    {
        public ActiveFilterEditorArbiterDecorator(
            OperationExecutionArbiter arbiter, 
            IMediator mediator, 
            Services.Contracts.IMostRecentMessageCache cache) 
            : base(arbiter, mediator, cache) { }   
        /// <summary>
        /// The message key the base decorator receives through this override.
        /// </summary>
        protected override string MessageKey { get { return "SetActiveFilterEditor"; } }
    }
}
