/*
 * Allows zoom-to-selected only when a zoomable target is present and that target reports it can
 * zoom to its selection.
 */
namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    using MvvmCore;
    using Services.Contracts;
    using MvvmCore.Contracts;

    internal sealed class CanZoomToSelectedArbiterDecorator : ZoomOperationArbiterDecorator
    {
        public CanZoomToSelectedArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) :
            base(arbiter, mediator, cache)
        {
        }

        protected override bool CanExecuteInternal(object param)
        {
            // A null target disables the command.
            IZoomable service = Message;
            return (service != null) && service.CanZoomToSelected();            
        }
    }
}
