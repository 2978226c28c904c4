using System.ComponentModel.Composition;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.Resources;
using MEFedMVVM.ViewModelLocator;


namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// Defines the View Model for a reroute connections menu item.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.RerouteConnectionsMenuItemViewModel")]
    internal sealed class RerouteConnectionsMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region Constructors and Finalizer

        /// <summary>
        /// Initializes a new instance of the <see cref="RerouteConnectionsMenuItemViewModel" /> class.
        /// </summary>
        /// <param name="mediator">The mediator.</param>
        /// <param name="cache">The cache of most recent messages.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="mediator" /> or <paramref name="cache" /> is <see langword="null" />.</exception>
        [ImportingConstructor]
        public RerouteConnectionsMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = TextResources.MenuItem_RerouteConnections_Name;
        }

        #endregion


        #region Methods

        /// <summary>
        /// Gets the arbiter.
        /// </summary>
        /// <param name="baseArbiter">The base arbiter.</param>
        /// <returns>A new arbiter instance.</returns>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // ExecuteCommand casts the arbiter back to this type and reads its Message, so this
            // decorator type must be kept.
            return new ActiveConnectorConnectionServiceArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        /// <param name="parameter">No parameter used.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The cast relies on GetArbiter above having produced this decorator.
            var arbiter =
                this.CanExecuteCommandArbiter as ActiveConnectorConnectionServiceArbiterDecorator;

            IConnectorConnectionService service = arbiter.Message;
            // If no connection service message is cached, the command does nothing.
            if (service != null)
            {
                // Only one reroute runs, in this priority: the single selected connector, then all
                // selected connectors, then the selected connections.
                if (service.SelectedConnector != null)
                {
                    service.RerouteConnections(service.SelectedConnector);
                }
                else if (service.SelectedConnectors.Length > 0)
                {
                    service.RerouteConnections(service.SelectedConnectors);
                }
                else if (service.SelectedConnections != null)
                {
                    service.RerouteConnections(service.SelectedConnections);
                }
            }
        }

        #endregion
    }
}
