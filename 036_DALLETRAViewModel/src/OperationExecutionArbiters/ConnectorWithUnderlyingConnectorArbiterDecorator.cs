/*
 * Arbiter decorator that allows execution only when the inherited connector-service check passes
 * and an underlying connector can be found for the selected connector. GetUnderlyingConnector is
 * public, so callers can reuse the same lookup that the check relies on.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{
  internal class ConnectorWithUnderlyingConnectorArbiterDecorator: ActiveConnectorServiceArbiterDecorator
  {
    public ConnectorWithUnderlyingConnectorArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache): base(arbiter, mediator, cache)
    {
    }

    public IConnector GetUnderlyingConnector()
    {
      IConnectorService message = this.Message;
      if(message == null)
      {
        return null;
      }
      IConnector selectedConnector = message.SelectedConnector;
      // Only a host that is an IConfigurableFeatureGroup can resolve an underlying connector. Any
      // other host, a missing host or a null selected connector returns null.
      IConfigurableFeatureGroup configurableFeatureGroup = ((selectedConnector != null) ? selectedConnector.Host : null) as IConfigurableFeatureGroup;
      if(configurableFeatureGroup != null)
      {
        return configurableFeatureGroup.GetUnderlyingConnector(selectedConnector);
      }
      return null;
    }

    protected override bool CanExecuteInternal( object param)
    {
      // The && short-circuits, so the lookup runs only after the base check has passed.
      return base.CanExecuteInternal( param) && GetUnderlyingConnector() != null;
    }
  }
}
