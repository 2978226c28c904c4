using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Resources;
using DALLETRA.MvvmCore.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
	/// <summary>
	/// Exports a view model that shows the find result tool.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.FindResultsMenuItemViewModel")]
	internal sealed class FindResultsMenuItemViewModel
		: DALLETRA.MvvmCore.MenuItemViewModelBase
	{
		#region Instantiation

		/// <summary>
		/// Initializes the view model.
		/// </summary>
		/// <param name="mediator">The mediator this view model uses.</param>
		[ImportingConstructor]
		public FindResultsMenuItemViewModel(IMediator mediator)
			: base(mediator)
		{
			Header = TextResources.MenuItem_FindResults_Name;
		}

		#endregion

		#region MenuItemBase

		/// <summary>
		/// Sends "ShowFindResults" with a null payload. The receiver must listen on this exact key.
		/// Enabling is left to the base class.
		/// </summary>
		protected override void ExecuteCommand(object parameter)
		{
			Mediator.NotifyColleagues<object>(
				"ShowFindResults",
				null
				);
		}

		#endregion
	}
}
