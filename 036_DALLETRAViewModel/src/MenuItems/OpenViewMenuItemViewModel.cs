/*
 * A menu item that opens a view of a feature group. Its arbiter wraps the base arbiter in a
 * decorator that tracks the single selected feature group from the mediator's messages and the
 * message cache; executing the command sends that group to colleagues as "OpenFeatureGroupView".
 */
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
	/// <summary>
	/// Exports a View model that opens a FeatureGroupView.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.OpenViewMenuItemViewModel")]
	internal sealed class OpenViewMenuItemViewModel
		: MessageCacheMenuItemViewModel
	{
		#region Instantiation

		/// <summary>
		/// Initializes the view model.
		/// </summary>
		/// <param name="mediator">The mediator this view model uses.</param>
		[ImportingConstructor]
		public OpenViewMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
			: base(mediator, cache)
		{
			Header = TextResources.MenuItem_OpenView_Name;
		}

		#endregion

		#region ViewModelBase

		protected override MvvmCore.OperationExecutionArbiter GetArbiter(
			MvvmCore.OperationExecutionArbiter baseArbiter
			)
		{
			return new SoleSelectedFeatureGroupArbiterDecorator(
				baseArbiter,
				Mediator,
				Cache
				);
		}

		#endregion

		#region MenuItemBase

		protected override void ExecuteCommand(object parameter)
		{
			// The cast assumes the arbiter is the decorator built in GetArbiter; any other arbiter
			// makes as yield null, and reading SoleSelectedFeatureGroup then throws.
			IFeatureGroup featureGroup = (CanExecuteCommandArbiter as SoleSelectedFeatureGroupArbiterDecorator).SoleSelectedFeatureGroup;
			Mediator.NotifyColleagues(
				"OpenFeatureGroupView",
				featureGroup
				);
		}

		#endregion
	}
}
