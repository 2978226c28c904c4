namespace DALLETRA.ViewModel.MenuItems
{
    using System.ComponentModel.Composition;
    using MEFedMVVM.ViewModelLocator;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.Resources;
    using DALLETRA.ViewModel.OperationExecutionArbiters;
    using DALLETRA.ViewModel.Services.Contracts;

    /// <summary>Represents a <see cref="MenuItemViewModelBase"/> to revert a <see cref="TransformFramework.Server.IConnector"/> name.</summary>
    [ExportViewModel("DALLETRA.ViewModel.RevertConnectorNameMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class RevertConnectorNameMenuItemViewModel : ConnectorServiceMenuItemViewModel
    {
        /// <summary>
        /// Imported under the "ProjectUndoableActionAdder" contract name, so the revert is recorded
        /// by that adder's undo history.
        /// </summary>
        private IUndoableActionAdder m_projectAdder;

        /// <summary>Initialises a new instance of the <see cref="RevertConnectorNameMenuItemViewModel"/> class.</summary>
        /// <param name="mediator">The <see cref="IMediator"/> implementation to use.</param>
        /// <param name="cache">The <see cref="IMostRecentMessageCache"/> implementation to use.</param>
        /// <param name="projectAdder">The <see cref="IUndoableActionAdder"/> implementation to use.</param>
        /// <exception cref="System.ArgumentNullException">Either argument is null.</exception>
        [ImportingConstructor]
        public RevertConnectorNameMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache, [Import("ProjectUndoableActionAdder", typeof(IUndoableActionAdder))] IUndoableActionAdder projectAdder)
            : base(mediator, cache)
        {
            ArgumentValidator.CheckForNullReference(projectAdder, "projectAdder");

            m_projectAdder = projectAdder;
            Header = TextResources.MenuItem_RevertConnectorName_Name;
        }

        /// <summary>Returns a <see cref="ActiveConnectorServiceArbiterDecorator"/> by decorating the base arbiter.</summary>
        /// <param name="baseArbiter">The <see cref="OperationExecutionArbiter"/> to decorate.</param>
        /// <returns>A new <see cref="ActiveConnectorServiceArbiterDecorator"/>.</returns>
        protected override ActiveConnectorServiceArbiterDecorator GetConnectorServiceArbiter(OperationExecutionArbiter baseArbiter)
        {
            IMediator mediator = Mediator;
            IMostRecentMessageCache cache = Cache;
            // The outermost decorator must remain a CanRevertConnectorNameArbiterDecorator.
            // ExecuteCommand casts to it, and any other type gives a null arbiter and a
            // NullReferenceException there.
            return new CanRevertConnectorNameArbiterDecorator(new ProjectIsNotRunningArbiterDecorator(baseArbiter, mediator, cache), mediator, cache);
        }

        /// <summary>Reverts the name of the selected connector.</summary>
        /// <param name="parameter">The parameter.</param>
        protected override void ExecuteCommand(object parameter)
        {
            var arbiter = ActiveConnectorServiceArbiterDecorator as CanRevertConnectorNameArbiterDecorator;
            var connector = arbiter.SelectedConnector;
            // The command does nothing when no connector is selected or the connector has no host.
            var host = connector == null ? null : connector.Host;
            if (host != null)
            {
                // Make sure that any changes to the name are recorded within an undo transaction.
                m_projectAdder.PerformOperationWithinUndoableTransaction(
                    TextResources.UndoableAction_RevertConnectorName,
                    true,
                    () =>
                    {
                        // Returning true reports the operation as performed to the undoable
                        // transaction.
                        host.RevertName(connector);
                        return true;
                    });

                // Sent after the transaction so the property grid reloads with the reverted name.
                // It is only sent when a revert was attempted.
                Mediator.NotifyColleagues<object>("RefreshPropertyGrid", WorkspaceOwners.Application);
            }
        }
    }
}
