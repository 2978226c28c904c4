/*
 * Menu item that disconnects connectors through the connector service. Its arbiter chain puts a
 * ProjectIsNotRunningArbiterDecorator inside an ActiveConnectorServiceArbiterDecorator. The
 * command is enabled only when a service exists and it has either a single selected connector or
 * at least one connector in its multi-selection. Executing prefers the single selection and
 * otherwise disconnects the whole multi-selection.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.DisconnectConnectorMenuItemViewModel")]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    internal sealed class DisconnectConnectorMenuItemViewModel : ConnectorServiceMenuItemViewModel
    {
        [System.ComponentModel.Composition.ImportingConstructor]
        public DisconnectConnectorMenuItemViewModel(IMediator mediator, DALLETRA.ViewModel.Services.Contracts.IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_DisconnectConnector_Name;
        }

        /// <summary>
        /// The inner decorator wraps the base arbiter and the outer one wraps the inner; both share
        /// the same mediator and cache.
        /// </summary>
        protected override ActiveConnectorServiceArbiterDecorator GetConnectorServiceArbiter(DALLETRA.MvvmCore.OperationExecutionArbiter baseArbiter)
        {
            IMediator mediator = this.Mediator;
            DALLETRA.ViewModel.Services.Contracts.IMostRecentMessageCache cache = this.Cache;

            return new ActiveConnectorServiceArbiterDecorator(
                new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache),
                mediator, cache);
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            DALLETRA.ViewModel.Services.Contracts.IConnectorService service = this.Service;
            // Example: a null SelectedConnector with two SelectedConnectors gives true. A null
            // service gives false without reading either selection.
            return ((service != null) && ((service.SelectedConnector != null) || (service.SelectedConnectors.Length > 0)));
        }

        protected override void ExecuteCommand(object parameter)
        {
            DALLETRA.ViewModel.Services.Contracts.IConnectorService service = this.Service;

            if (service != null)
            {
                // When a single connector is selected, the multi-selection is ignored even if it
                // is not empty.
                if (service.SelectedConnector != null)
                {
                    service.Disconnect(service.SelectedConnector);
                }
                else
                {
                    service.Disconnect(service.SelectedConnectors);
                }
            }
        }
    } // class DisconnectConnectorMenuItemViewModel
}
