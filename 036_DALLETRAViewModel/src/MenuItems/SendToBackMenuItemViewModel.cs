/*
 * Menu item that, when run, asks the visual-order service from the base class to send the selected
 * items to the back. Because of the NonShared policy, the container creates a separate instance
 * for each import.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
	#region SendToBackMenuItemViewModel

	[ExportViewModel("DALLETRA.ViewModel.SendToBackMenuItemViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class SendToBackMenuItemViewModel :
		VisualOrderServiceMenuItemViewModel
	{
		#region Constructors

		[ImportingConstructor]
		public SendToBackMenuItemViewModel(
			IMediator mediator,
			IMostRecentMessageCache cache)
			: base(mediator, cache)
		{
			this.Header = Resources.TextResources.MenuItem_SendToBack_Name;
		}

		#endregion

		#region ServiceProviderConsumerMenuItemViewModel Overrides

		protected override void ExecuteCommand(Object parameter)
		{
			// The service is read into a local once, so the null test and the call use the same
			// instance. When no service is available, the command does nothing.
			var service = this.Service;

			if (service != null)
				service.SendSelectedItemsToBack();
		}

		#endregion //ServiceProviderConsumerMenuItemViewModel Overrides
	}

	#endregion SendToBackMenuItemViewModel
}
