using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Resources;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
	/// <summary>
	/// Exports a View model that shows the connector tray.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.ConnectorTrayMenuItemViewModel")]
	internal sealed class ConnectorTrayMenuItemViewModel
		: DALLETRA.MvvmCore.MenuItemViewModelBase
	{
	   #region Instantiation

		/// <summary>
		/// Initializes the view model.
		/// </summary>
		/// <param name="mediator">The mediator this view model uses.</param>
		[ImportingConstructor]
		public ConnectorTrayMenuItemViewModel(IMediator mediator)
			: base(mediator)
		{
			Header = TextResources.MenuItem_ConnectorTray_Name;
		}

		#endregion

		#region MenuItemBase

		/// <summary>
		/// Notifies "ShowConnectorTray" with a null payload. The listener must use the identical
		/// key. There is no CanExecuteCommand override, so the base class governs enabling.
		/// </summary>
		protected override void ExecuteCommand(object parameter)
		{
			Mediator.NotifyColleagues<object>("ShowConnectorTray", null);
		}

		#endregion
	}
}
