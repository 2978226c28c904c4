using System;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.MvvmCore;
using DALLETRA.ViewModel.Reference;
using MEFedMVVM.ViewModelLocator;
using System.ComponentModel.Composition;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// A base class for menu items that can determine the execution of its commands based on 
    /// the state of a particular IConnectorService.
    /// </summary>
    internal abstract class ConnectorServiceMenuItemViewModel : MessageCacheMenuItemViewModel
    {              
        protected ConnectorServiceMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
        }

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            // Overridable factory. A null result is rejected so that Service and the cast in
            // derived commands can rely on the arbiter.
            ActiveConnectorServiceArbiterDecorator arbiter = GetConnectorServiceArbiter(baseArbiter);

            if (arbiter == null)
            {
                throw new InvalidOperationException("The ActiveConnectorServiceArbiterDecorator cannot be null");
            }

            return arbiter;
        }

        protected virtual ActiveConnectorServiceArbiterDecorator GetConnectorServiceArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new ActiveConnectorServiceArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        protected ActiveConnectorServiceArbiterDecorator ActiveConnectorServiceArbiterDecorator
        {
            get
            {
                // Yields null if the arbiter in use is not an
                // ActiveConnectorServiceArbiterDecorator.
                return CanExecuteCommandArbiter as ActiveConnectorServiceArbiterDecorator;
            }
        }

        protected IConnectorService Service
        {
            get
            {
                // Null until the arbiter holds a connector service.
                return ActiveConnectorServiceArbiterDecorator.Message;
            }
        }

        protected IConnector GetSelectedConnector()
        {
            IConnectorService service = Service;

            // No service means no selection, so null is returned.
            if (service != null)
            {
                return service.SelectedConnector;
            }
            return null;
        }
    }

    /// <summary>
    /// A IMenuItemViewModel implementation that displays the components that comprise a macro connector.
    /// For a macro connector, the underlying connector's components can be of type IConnector as well.
    /// Therefore, this class is a recursive runner for finding the first available non-connector for the
    /// ICommand execution.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.ShowUnderlyingConnectorMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ShowUnderlyingConnectorMenuItemViewModel : ConnectorServiceMenuItemViewModel
    {
        /// <summary>
        /// Exported as NonShared, so each import gets its own instance with its own arbiter
        /// registrations.
        /// </summary>
        [ImportingConstructor]
        public ShowUnderlyingConnectorMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            Header = TextResources.MenuItem_ShowUnderlyingConnector_Name;
        }

        protected override ActiveConnectorServiceArbiterDecorator GetConnectorServiceArbiter(OperationExecutionArbiter baseArbiter)
        {
            // Replaces the default arbiter so that ExecuteCommand can cast back to this type.
            return new ConnectorWithUnderlyingConnectorArbiterDecorator(baseArbiter, Mediator, Cache);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The cast works only because GetConnectorServiceArbiter returns this type. Any other
            // arbiter leaves arbiter null.
            ConnectorWithUnderlyingConnectorArbiterDecorator arbiter = ActiveConnectorServiceArbiterDecorator as ConnectorWithUnderlyingConnectorArbiterDecorator;
            IConnector connector = arbiter.GetUnderlyingConnector();

            // Nothing is sent when no underlying connector is found.
            if (connector != null)
            {
                Mediator.NotifyColleagues("PanZoomAndSelectObjects", new object[] { connector });
            }
        }
    }
}
