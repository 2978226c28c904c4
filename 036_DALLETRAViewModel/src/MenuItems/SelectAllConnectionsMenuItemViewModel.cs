/*
 * Menu item that tells the active item selector to select all of its connections. GetArbiter wraps
 * the base arbiter in an ActiveItemSelectorArbiterDecorator. ExecuteCommand later reads that
 * decorator back from CanExecuteCommandArbiter to get the selector it holds in Message.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore;

namespace DALLETRA.ViewModel.MenuItems
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.SelectAllConnectionsMenuItemViewModel")]
	[SuppressMessage("StyleCop.CSharp.LayoutRules", "SA1509:OpeningBracesMustNotBePrecededByBlankLine", Justification = "Reviewed.")]
	internal sealed class SelectAllConnectionsMenuItemViewModel : MessageCacheMenuItemViewModel
	{
        [ImportingConstructor]
        public SelectAllConnectionsMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
		{
			this.Header = TextResources.MenuItem_SelectAllConnections_Name;
		}

        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
			return new ActiveItemSelectorArbiterDecorator(
				baseArbiter,
				this.Mediator,
				Cache);
        }

		protected override void ExecuteCommand(object parameter)
		{
			// The "as" cast expects CanExecuteCommandArbiter to hold the decorator built in
			// GetArbiter. Its Message is where the selector comes from.
			var arbiter = this.CanExecuteCommandArbiter as ActiveItemSelectorArbiterDecorator;
			IItemSelector selector = arbiter.Message;
			// When no selector is held in Message, the command does nothing.
			if (selector != null)
			{
				selector.SelectAllConnections();
			}
		}
	}
}
