/*
 * Save menu item whose caption and tooltip name the item being saved and whose action saves it
 * through the active saveable monitor, with Control+S as its input gesture.
 */
using System.ComponentModel.Composition;
using System.Windows.Input;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
	[ExportViewModel("DALLETRA.ViewModel.SaveMenuItemViewModel")]
	internal sealed class SaveMenuItemViewModel : SaveMenuItemViewModelBase
	{
		[ImportingConstructor]
		public SaveMenuItemViewModel(
			IMediator mediator,
			IActiveSaveableMonitor monitor)
			: base(mediator, monitor)
		{
			InputGestureModifierKeys = ModifierKeys.Control;
			InputGestureKey = Key.S;
		}

		protected override string GetHeader(string saveName)
		{
			// saveName is inserted into a format resource, so the header follows the monitor's
			// SaveName whenever the base refreshes it.
			return string.Format(TextResources.Caption_Save, saveName);
		}

		protected override string GetToolTipText(string saveName)
		{
			return string.Format(TextResources.ToolTip_Save, saveName);
		}

		protected override void PerformSaveOperation(IActiveSaveableMonitor monitor)
		{
			monitor.Save();
		}
	}
}
