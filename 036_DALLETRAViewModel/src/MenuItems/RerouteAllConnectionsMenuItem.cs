/*
 * A menu item that reroutes every connection through the active connector connection service.
 * GetArbiter wraps the base arbiter in a decorator that keeps the most recent service message from
 * the mediator and cache. The command is enabled only while that message is non-null, and
 * executing it calls RerouteAllConnections on that service.
 */
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Resources;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
	/// <summary>
	/// Exports a View model that executes a reroute all connections operation.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.RerouteAllConnectionsMenuItem")]
	internal sealed class RerouteAllConnectionsMenuItem
		: MessageCacheMenuItemViewModel
	{
		#region Instantiation

		/// <summary>
		/// Initializes the view model.
		/// </summary>
		/// <param name="mediator">The mediator this view model uses.</param>
		[ImportingConstructor]
		public RerouteAllConnectionsMenuItem(IMediator mediator, IMostRecentMessageCache cache)
			: base(mediator, cache)
		{
			Header = TextResources.MenuItem_RerouteAllConnections_Name;
		}

		#endregion
  
		#region ViewModelBase

		protected override MvvmCore.OperationExecutionArbiter GetArbiter(
			MvvmCore.OperationExecutionArbiter baseArbiter
			)
		{
			return new ActiveConnectorConnectionServiceArbiterDecorator(
				baseArbiter,
				Mediator,
				Cache
				);
		}

		#endregion

		#region MenuItemBase

		protected override bool CanExecuteCommand(object parameter)
		{
			// Enabled only while the decorator holds a service; like ExecuteCommand, it assumes
			// the arbiter is that decorator type.
			return ((CanExecuteCommandArbiter as ActiveConnectorConnectionServiceArbiterDecorator).Message != null);
		}

		protected override void ExecuteCommand(object parameter)
		{
			IConnectorConnectionService service
				= (CanExecuteCommandArbiter as ActiveConnectorConnectionServiceArbiterDecorator).Message;

			// Message is read again here rather than reused from CanExecuteCommand, so it is
			// checked for null once more before the call.
			if (service != null)
			{
				service.RerouteAllConnections();
			}
		}

		#endregion

	}
}
