/*
 * Menu item that asks the current filter builder to add its selected item to the cache. A
 * SelectedFilterNodeArbiterDecorator wrapped around the base arbiter decides whether the item is
 * enabled. Executing reuses the filter builder that this decorator exposes as Message.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;

namespace DALLETRA.ViewModel.MenuItems
{
	[ExportViewModel("DALLETRA.ViewModel.AddToCacheMenuItemViewModel")]
	[System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
	internal sealed class AddToCacheMenuItemViewModel : MessageCacheMenuItemViewModel
	{
		[System.ComponentModel.Composition.ImportingConstructor]
		public AddToCacheMenuItemViewModel(IMediator mediator, DALLETRA.ViewModel.Services.Contracts.IMostRecentMessageCache cache)
			: base(mediator, cache)
		{
			Header = TextResources.MenuItem_AddToCache_Name;
		}

		/// <summary>
		/// The decorator returned here becomes CanExecuteCommandArbiter, which ExecuteCommand casts
		/// back to this type to reach its Message.
		/// </summary>
		protected override DALLETRA.MvvmCore.OperationExecutionArbiter GetArbiter(DALLETRA.MvvmCore.OperationExecutionArbiter baseArbiter)
		{
			return new SelectedFilterNodeArbiterDecorator(baseArbiter, this.Mediator, this.Cache);
		}

		protected override void ExecuteCommand(object parameter)
		{
			Services.Contracts.IFilterBuilder message = (CanExecuteCommandArbiter as SelectedFilterNodeArbiterDecorator).Message;

			// A null Message means no filter builder is available, so the command does nothing.
			if (message != null)
			{
				message.AddSelectedItemToCache();
			}
		}
	} // class AddToCacheMenuItemViewModel
}
