/*
 * Allows a zoom-in operation only when the message held by the base decorator, an IZoomable, is
 * present and reports that it can zoom in.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{

    internal sealed class CanZoomInArbiterDecorator : ZoomOperationArbiterDecorator
    {
        public CanZoomInArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
        {
        }

        protected override bool CanExecuteInternal(object param)
        {
            IZoomable zoomable = base.Message;

            // A null message yields false instead of throwing.
            return zoomable != null && zoomable.CanZoomIn();
        }
    }
}
