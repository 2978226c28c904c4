/*
 * Base class for menu items whose command availability is decided by an
 * ActiveVisualOrderServiceArbiterDecorator. The decorator wraps the base arbiter and uses the
 * mediator and message cache given to the constructor. Subclasses can supply a different decorator
 * by overriding GetVisualOrderServiceArbiter, but GetArbiter is sealed and rejects a null result.
 */
using System;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
  internal abstract class VisualOrderServiceMenuItemViewModel: MessageCacheMenuItemViewModel
  {
    protected sealed override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
    {
      ActiveVisualOrderServiceArbiterDecorator visualOrderServiceArbiter = this.GetVisualOrderServiceArbiter(baseArbiter);
      if(visualOrderServiceArbiter == null)
      {
        throw new InvalidOperationException("The ActiveVisualOrderServiceArbiterDecorator cannot be null");
      }
      return visualOrderServiceArbiter;
    }

    protected virtual ActiveVisualOrderServiceArbiterDecorator GetVisualOrderServiceArbiter(OperationExecutionArbiter baseArbiter)
    {
      return new ActiveVisualOrderServiceArbiterDecorator(baseArbiter, base.Mediator, this.Cache);
    }

    protected VisualOrderServiceMenuItemViewModel( IMediator mediator, IMostRecentMessageCache cache): base(mediator, cache)
    {
    }

    protected IVisualOrderService Service
    {
      get
      {
        // If CanExecuteCommandArbiter is not an ActiveVisualOrderServiceArbiterDecorator, the
        // as-cast yields null and reading Message throws a NullReferenceException.
        return (base.CanExecuteCommandArbiter as ActiveVisualOrderServiceArbiterDecorator).Message;
      }
    }
  }
}
