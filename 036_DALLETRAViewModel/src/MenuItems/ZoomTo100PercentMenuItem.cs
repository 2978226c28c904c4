/*
 * Menu item that resets zoom to 100 percent. Its arbiter is a zoom decorator around the base
 * arbiter, and ExecuteCommand takes the IZoomable from that decorator's Message and calls
 * ZoomTo(1.0).
 */
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
namespace DALLETRA.ViewModel.MenuItems
{
	[ExportViewModel("DALLETRA.ViewModel.ZoomTo100PercentMenuItem")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class ZoomTo100PercentMenuItem : MessageCacheMenuItemViewModel
	{
		[ImportingConstructor]
		public ZoomTo100PercentMenuItem(IMediator mediator, IMostRecentMessageCache cache)
			: base(mediator, cache)
		{
			Header = TextResources.MenuItem_ZoomTo100Percent_Name;
		}

		protected override DALLETRA.MvvmCore.OperationExecutionArbiter GetArbiter(DALLETRA.MvvmCore.OperationExecutionArbiter baseArbiter)
		{
			return new ZoomOperationArbiterDecorator(baseArbiter, Mediator, Cache);
		}

		protected override void ExecuteCommand(object parameter)
		{
			// This cast relies on GetArbiter having installed this decorator type.
			IZoomable zoomable = (CanExecuteCommandArbiter as ZoomOperationArbiterDecorator).Message;
			// With no zoomable message available, the command does nothing.
			if (zoomable != null)
				zoomable.ZoomTo(1.0d);
		}
	}
}
