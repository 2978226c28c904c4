/*
 * Arbiter decorator typed to IZoomable that gives its base class the "SetActiveZoomable" message
 * key. Subclasses add their own execution test.
 */
namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    using MvvmCore;
    using Services.Contracts;
    using MvvmCore.Contracts;

    internal class ZoomOperationArbiterDecorator : NullReferenceArbiterDecorator<IZoomable>
    {
        public ZoomOperationArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache)
            : base(arbiter, mediator, cache)
        {            
        }

        protected override string MessageKey
        {
            get
            {
                return "SetActiveZoomable";
            }
        }
    }
}
