/*
 * Menu command that zooms to the current selection. Its enabling check is the base arbiter wrapped
 * in a CanZoomToSelectedArbiterDecorator built from the mediator and the message cache.
 * ExecuteCommand reads that decorator's Message back and calls ZoomToSelected on it when one is
 * present.
 */
using System.ComponentModel.Composition;
using DALLETRA.MvvmCore;
using MEFedMVVM.ViewModelLocator;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.MenuItems
{
    [ExportViewModel("DALLETRA.ViewModel.ZoomToSelectedMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ZoomToSelectedMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region construction...

        [ImportingConstructor]
        public ZoomToSelectedMenuItemViewModel(IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            this.Header = TextResources.MenuItem_ZoomToSelected_Name;
        }

        #endregion

        #region arbitration...

        /// <summary>
        /// Decorates rather than replaces the base arbiter, so the base conditions still apply
        /// alongside the zoom-specific one.
        /// </summary>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new CanZoomToSelectedArbiterDecorator(baseArbiter, this.Mediator, this.Cache);
        }

        #endregion

        #region execution...

        protected override void ExecuteCommand(object parameter)
        {
            // The arbiter read here is the one GetArbiter produced, so its Message is the zoom
            // target the decorator tracked.
            var zoomable = (base.CanExecuteCommandArbiter as CanZoomToSelectedArbiterDecorator).Message;

            // With no Message the command does nothing.
            if (zoomable != null)
            {
                zoomable.ZoomToSelected();
            }
        }

        #endregion
    }
}
