/*
 * Menu item that zooms in on the current zoomable target. A CanZoomInArbiterDecorator around the
 * base arbiter decides whether the item is enabled. Through its Message, the decorator also
 * supplies the IZoomable that executing calls ZoomIn on.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;

namespace DALLETRA.ViewModel.MenuItems
{
	[ExportViewModel("DALLETRA.ViewModel.ZoomInMenuItemViewModel")]
	[System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
	internal sealed class ZoomInMenuItemViewModel : MessageCacheMenuItemViewModel
	{
		[System.ComponentModel.Composition.ImportingConstructor]
		public ZoomInMenuItemViewModel(IMediator mediator, DALLETRA.ViewModel.Services.Contracts.IMostRecentMessageCache cache)
			: base(mediator, cache)
		{
			Header = TextResources.MenuItem_ZoomIn_Name;
		}

		protected override DALLETRA.MvvmCore.OperationExecutionArbiter GetArbiter(DALLETRA.MvvmCore.OperationExecutionArbiter baseArbiter)
		{
			return new CanZoomInArbiterDecorator(baseArbiter, this.Mediator, this.Cache);
		}

		protected override void ExecuteCommand(object parameter)
		{
			Services.Contracts.IZoomable message = (CanExecuteCommandArbiter as CanZoomInArbiterDecorator).Message;

			// No zoom happens when the decorator holds no zoomable target.
			if (message != null)
			{
				message.ZoomIn();
			}
		}
	} // class ZoomInMenuItemViewModel
}
