/*
 * Menu item view model for the save-as command. The shared save menu item base class receives the
 * mediator and the active-saveable monitor. This class supplies only the header, the tooltip and
 * the save step. The header and tooltip each format a resource string with the save name.
 */
#region Using Directives

using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;

using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Services.Contracts;

#endregion

namespace DALLETRA.ViewModel.MenuItems
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.SaveAsMenuItemViewModel")]
    internal sealed class SaveAsMenuItemViewModel : SaveMenuItemViewModelBase
    {
        #region Construction & Destruction

        [ImportingConstructor]
        public SaveAsMenuItemViewModel(IMediator mediator, IActiveSaveableMonitor monitor)
            : base(mediator, monitor)
        {
        }

        #endregion

        #region SaveMenuItemViewModelBase Overrides

        /// <summary>
        /// Inserts saveName into the localized caption format; if saveName is null, string.Format
        /// substitutes an empty string.
        /// </summary>
        protected override string GetHeader(string saveName)
        {
            return string.Format(TextResources.Caption_SaveAs, saveName);
        }

        protected override string GetToolTipText(string saveName)
        {
            return string.Format(TextResources.ToolTip_SaveAs, saveName);
        }

        /// <summary>
        /// Acts on the monitor passed in as a parameter, because this class keeps no reference of
        /// its own to it.
        /// </summary>
        protected override void PerformSaveOperation(IActiveSaveableMonitor monitor)
        {
            monitor.SaveAs();
        }

        #endregion
    }
}
