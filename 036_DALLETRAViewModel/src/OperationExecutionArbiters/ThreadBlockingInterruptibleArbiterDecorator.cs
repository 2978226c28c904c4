/*
 * Arbiter decorator that enables an operation only while a selected hierarchical component is
 * paused. It takes the interruptibles selected in the current message, keeps those that are
 * IHierarchicalComponent, and asks the IPausedThreadMonitor whether any of them is blocking. This
 * check is added on top of the base arbiter's own.
 */
using System.Linq;

using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
  internal sealed class ThreadBlockingInterruptibleArbiterDecorator : ActiveInterruptibleServiceArbiterDecorator
  {
    private IPausedThreadMonitor m_monitor;
    public ThreadBlockingInterruptibleArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache, IPausedThreadMonitor monitor)
      : base(arbiter, mediator, cache)
    {
      ArgumentValidator.CheckForNullReference(monitor, "monitor");
      this.m_monitor = monitor;
    }

    internal IInterruptible[] GetHierarchicalComponentInterruptibles()
    {
      var message = this.Message;
      if (message != null)
      {
        return message
          .GetSelectedInterruptibles()
          .Where(i => i is IHierarchicalComponent)
          .ToArray();
      }

      // With no message the list is empty, so CanExecuteInternal returns false.
      return new IInterruptible[0];
    }

    protected override bool CanExecuteInternal(object param)
    {
      var items = this.GetHierarchicalComponentInterruptibles();
      return base.CanExecuteInternal(param) &&
        items.Any(i => this.m_monitor.IsBlocking(i));
    }
  }
}
