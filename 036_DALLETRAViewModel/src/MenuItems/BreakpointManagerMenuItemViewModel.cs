/*
 * Menu item with a header from the text resources that, when executed, sends the
 * "ShowBreakpointManager" message through the mediator with a null payload for whichever colleague
 * handles that name.
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
namespace DALLETRA.ViewModel.MenuItems
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.BreakpointManagerMenuItemViewModel")]
	internal sealed class BreakpointManagerMenuItemViewModel : DALLETRA.MvvmCore.MenuItemViewModelBase
	{
		[ImportingConstructor]
		public BreakpointManagerMenuItemViewModel(IMediator mediator)
			: base(mediator)
		{
			Header = TextResources.MenuItem_BreakpointManager_Name;
		}

		protected override void ExecuteCommand(object parameter)
		{
			Mediator.NotifyColleagues<object>("ShowBreakpointManager",null);
		}
	}
}
