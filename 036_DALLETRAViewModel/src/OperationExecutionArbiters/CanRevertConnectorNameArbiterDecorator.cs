/*
 * Arbiter decorator that allows execution only when the inherited connector-service check passes
 * and the selected connector's host feature says that connector's name can be reverted.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
  internal sealed class CanRevertConnectorNameArbiterDecorator: ActiveConnectorServiceArbiterDecorator
  {
    public CanRevertConnectorNameArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache): base(arbiter, mediator, cache)
    {
    }

    protected override bool CanExecuteInternal( object param)
    {
      bool result = base.CanExecuteInternal( param);
      // The host is queried only after the base check succeeds. A null selected connector, or a
      // connector without a host, yields false instead of throwing.
      if(result)
      {
        IConnector selectedConnector = this.SelectedConnector;
        IFeature host = ((selectedConnector != null) ? selectedConnector.Host : null);
        result = host != null && host.CanRevertName(selectedConnector);
      }
      return result;
    }
  }
}
