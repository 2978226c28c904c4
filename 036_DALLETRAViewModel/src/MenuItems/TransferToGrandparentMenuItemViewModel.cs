/*
 * Menu item that moves the selected features up to their grandparent group through the injected
 * transferer. If that move renamed any features, it tells the user through the message box helper.
 * Enabling needs three things: a non-null selection, the base class's conditions and the
 * transferer's own CanTransferToGrandparent check.
 */
using System;
using System.ComponentModel.Composition;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
	[ExportViewModel("DALLETRA.ViewModel.TransferToGrandparentMenuItemViewModel")]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal sealed class TransferToGrandparentMenuItemViewModel :
		TransferFeaturesMenuItemViewModel
	{
		#region Fields

		private IMessageBoxHelper m_helper;

		#endregion

		#region Constructors

		[ImportingConstructor]
		public TransferToGrandparentMenuItemViewModel(
			IMediator mediator,
			IMostRecentMessageCache cache,
			IFeatureTransferer transferer,
			IMessageBoxHelper helper)
			: base(mediator, cache, transferer)
		{
			ArgumentValidator.CheckForNullReference(helper, "helper");

			m_helper = helper;
			this.Header = TextResources.MenuItem_Transfer_ToGrandparent_Name;
		}

		#endregion

		#region Command Overrides

		protected override Boolean CanExecuteCommand(Object parameter)
		{
			var features = GetSelectedFeatures();
			// The null test comes first, so CanTransferToGrandparent is never asked about a
			// missing selection.
			if (features == null)
				return false;
			return base.CanExecuteCommand(parameter) && Transferer.CanTransferToGrandparent(features);
		}

		protected override void ExecuteCommand(Object parameter)
		{
			var features = GetSelectedFeatures();
			var result = Transferer.TransferToGrandparent(features);

			// The result is a flag set. Masking with FeatureNamesChanged and testing above zero
			// finds that flag whatever other flags come with it.
			if ((result & FeatureTransferResult.FeatureNamesChanged) > 0)
				m_helper.ShowFeatureNamesChangedDuringTransferMessage();
		}

		#endregion //Command Overrides
	}
}
