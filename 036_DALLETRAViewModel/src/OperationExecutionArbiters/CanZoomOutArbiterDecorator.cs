/*
 * Allows a zoom-out operation only when the current message from the base decorator exists and
 * reports that it can zoom out.
 */
using System.ComponentModel.Composition;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
    internal sealed class CanZoomOutArbiterDecorator : ZoomOperationArbiterDecorator
    {

        public CanZoomOutArbiterDecorator( OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache ) 
            : base( arbiter, mediator, cache ) 
        { }

        protected override bool CanExecuteInternal( object param )
        {
            var magnifiable = Message;

            // The null check comes first so that having no message returns false instead of
            // throwing.
            return magnifiable != null && magnifiable.CanZoomOut();
        }
    }
}
