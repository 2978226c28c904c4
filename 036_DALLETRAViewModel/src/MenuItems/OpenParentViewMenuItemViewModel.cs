/*
 * Menu item that opens the view of the parent of the active child feature group. An
 * ActiveChildFeatureGroupContentArbiterDecorator decides whether the item is enabled, and its
 * Message holds the active feature group content view model. Executing takes that model's group,
 * reads its Parent and broadcasts it.
 */
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.OperationExecutionArbiters;

namespace DALLETRA.ViewModel.MenuItems
{
	[ExportViewModel("DALLETRA.ViewModel.OpenParentViewMenuItemViewModel")]
	[System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
	internal sealed class OpenParentViewMenuItemViewModel : MessageCacheMenuItemViewModel
	{
		[System.ComponentModel.Composition.ImportingConstructor]
		public OpenParentViewMenuItemViewModel(IMediator mediator, DALLETRA.ViewModel.Services.Contracts.IMostRecentMessageCache cache)
			: base(mediator, cache)
		{
			Header = TextResources.MenuItem_OpenParentView_Name;
		}

		protected override DALLETRA.MvvmCore.OperationExecutionArbiter GetArbiter(DALLETRA.MvvmCore.OperationExecutionArbiter baseArbiter)
		{
			return new ActiveChildFeatureGroupContentArbiterDecorator(baseArbiter, this.Mediator, this.Cache);
		}

		protected override void ExecuteCommand(object parameter)
		{
			FeatureGroupContentViewModel model = (CanExecuteCommandArbiter as ActiveChildFeatureGroupContentArbiterDecorator).Message;
			IFeatureGroup group = model.FeatureGroup;
			IFeatureGroup parent = group.Parent;

			// Colleagues registered for "OpenFeatureGroupView" receive the parent group; this item
			// does not open the view itself.
			this.Mediator.NotifyColleagues<IFeatureGroup>("OpenFeatureGroupView", parent);
		}
	} // class OpenParentViewMenuItemViewModel
}
