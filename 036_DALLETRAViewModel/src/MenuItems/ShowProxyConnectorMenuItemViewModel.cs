using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;

using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;

using MEFedMVVM.ViewModelLocator;
using System.ComponentModel.Composition;

using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Represents a menu item view model for showing the proxy connector of a selected composite connector, if available.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.ShowProxyConnectorMenuItemViewModel")]
    internal sealed class ShowProxyConnectorMenuItemViewModel : ConnectorServiceMenuItemViewModel
    {
        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the ShowProxyConnectorMenuItemViewModel class.
        /// </summary>
        /// <param name="mediator">The mediator for the view model.</param>
        /// <param name="cache">The most recent message cache for tracking launched operation messages.</param>
        [ImportingConstructor]
        public ShowProxyConnectorMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = DALLETRA.Resources.TextResources.MenuItem_ShowProxyConnector_Name;
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Gets an operation command arbiter decorator which ensures that the command is only enabled when two
        /// appropriate connector services pertaining to the same connected process are available.
        /// </summary>
        /// <param name="baseArbiter">The base operation command arbiter to decorate.</param>
        /// <returns>A new ActiveConnectorServiceArbiterDecorator instance.</returns>
        protected override ActiveConnectorServiceArbiterDecorator GetConnectorServiceArbiter(
            OperationExecutionArbiter baseArbiter)
        {
            // This decorator type is returned, rather than a plain connector-service arbiter, so
            // that ExecuteCommand can later ask it for the proxy connector.
            return new ConnectorWithProxyConnectorArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        /// <summary>
        /// Executes the menu item command by obtaining the proxy connector of the composite connector and sending it
        /// to the PanZoomAndSelectObjects service.
        /// </summary>
        /// <param name="parameter">The command parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The as-cast relies on ActiveConnectorServiceArbiterDecorator holding the decorator
            // made by GetConnectorServiceArbiter. Any other decorator type gives null here.
            ConnectorWithProxyConnectorArbiterDecorator arbiter =
                ActiveConnectorServiceArbiterDecorator as ConnectorWithProxyConnectorArbiterDecorator;
            IConnector selectedConnector = arbiter.GetProxyConnector();
            // A null proxy leaves nothing to show, so no message is sent.
            if (selectedConnector != null)
            {
                // The message key must match the receiver's mediator registration. The payload is
                // an object array even for a single connector.
                Mediator.NotifyColleagues("PanZoomAndSelectObjects", new object[] { selectedConnector });
            }
        }
        #endregion
    }
}
