using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Resources;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
	/// <summary>
	/// Exports a View model that shows the filter tray.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.FilterTrayMenuItemViewModel")]
	internal sealed class FilterTrayMenuItemViewModel
		: DALLETRA.MvvmCore.MenuItemViewModelBase
	{
		#region Instantiation

		/// <summary>
		/// Initializes the view model.
		/// </summary>
		/// <param name="mediator">The mediator this view model uses.</param>
		[ImportingConstructor]
		public FilterTrayMenuItemViewModel(IMediator mediator)
			: base(mediator)
		{
			Header = TextResources.MenuItem_FilterTray_Name;
		}

		#endregion

		#region MenuItemBase

		/// <summary>
		/// Raises "ShowFilterTray" with a null payload. This key must match the subscribing
		/// colleague's key. The base class decides when the item is enabled.
		/// </summary>
		protected override void ExecuteCommand(object parameter)
		{
			Mediator.NotifyColleagues<object>("ShowFilterTray", null);
		}

		#endregion
	}
}
