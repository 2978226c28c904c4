/*
 * Allows an operation only when the current connector service's selected connector has a proxy
 * connector, which GetProxyConnector finds through the connector's host feature and that feature's
 * parent feature group.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.OperationExecutionArbiters
{

    internal sealed class ConnectorWithProxyConnectorArbiterDecorator : ActiveConnectorServiceArbiterDecorator
    {
        public ConnectorWithProxyConnectorArbiterDecorator(OperationExecutionArbiter arbiter, IMediator mediator, IMostRecentMessageCache cache) : base(arbiter, mediator, cache)
        {
        }

        public IConnector GetProxyConnector()
        {
            IConnectorService connectorService = base.Message;

            if (connectorService == null)
                return null;

            var con = connectorService.SelectedConnector;
            var feature = con == null ? null : con.Host;
            // The as-cast gives null when the host's parent is not an IConfigurableFeatureGroup,
            // which makes the lookup return null.
            var group = feature == null ? null : feature.Parent as IConfigurableFeatureGroup;
            var container = group == null ? null : ((IFeature)group).Parent;

            if (group == null || container == null)
                return null;

            return group.GetProxyConnector(con);
        }

        protected override bool CanExecuteInternal(object param)
        {
            // The base checks run first, and the proxy lookup is skipped when they fail.
            return base.CanExecuteInternal(param) && GetProxyConnector() != null;
        }
    }
}
