/*
 * Builds a zoom menu whose children are one menu item per zoom factor from the zoom service, and
 * handles "ZoomTo" mediator messages by zooming whichever zoomable element the arbiter currently
 * holds. The CanZoomToArbiterDecorator wraps the base arbiter, holds that element and is given a
 * callback into this class that ticks the child whose factor equals the element's current factor.
 * The children receive the mediator, and the menu's own command does nothing.
 */
using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.TransformFramework.Server;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.ViewModel.MenuItems;
using DALLETRA.ViewModel.OperationExecutionArbiters;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.MenuItems
{
    /// <summary>
    /// NonShared creation means each import gets its own instance, with its own array of child
    /// items.
    /// </summary>
    [ExportViewModel("DALLETRA.ViewModel.ZoomMenuItemViewModel")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal sealed class ZoomMenuItemViewModel : MessageCacheMenuItemViewModel
    {
        #region Construction

        [ImportingConstructor]
        public ZoomMenuItemViewModel(IZoomService zoomService, IMediator mediator, IMostRecentMessageCache cache)
            : base(mediator, cache)
        {
            // The service must be checked before CreateZoomLevels, which reads its ZoomFactors
            // straight away.
            ArgumentValidator.CheckForNullReference(zoomService, "zoomService");

            // The base constructor has run by now, so Mediator is already set when it is handed to
            // each child.
            ZoomLevels = CreateZoomLevels(zoomService);
            Header = TextResources.MenuItem_Zoom_Name;
        }

        #endregion

        #region Overrides of MessageManipulationMenuItemViewModel<IZoomable>

        /// <summary>
        /// The lambda lets the decorator refresh the children's checked state without holding a
        /// reference to the child items.
        /// </summary>
        protected override OperationExecutionArbiter GetArbiter(OperationExecutionArbiter baseArbiter)
        {
            return new CanZoomToArbiterDecorator(baseArbiter, Mediator, Cache, () => UpdateChildIsCheckedValues());
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Children follow the service's factor order, one per factor, so factors {0.5, 1.0, 2.0}
        /// give three items and an empty array gives an empty menu.
        /// </summary>
        private ZoomLevelMenuItemViewModel[] CreateZoomLevels(IZoomService zoomService)
        {
            int c = zoomService.ZoomFactors.Length;
            ZoomLevelMenuItemViewModel[] levels = new ZoomLevelMenuItemViewModel[c];
            for (int i = 0; i < c; i++)
            {
                levels[i] = new ZoomLevelMenuItemViewModel(zoomService.ZoomFactors[i], Mediator);
            }
            return levels;
        }

        #endregion

        #region Properties

        public ZoomLevelMenuItemViewModel[] ZoomLevels
        {
            get;
            private set;
        }

        #endregion

        #region Overrides of MessageCacheMenuItemViewModel

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            // Base registrations are kept, and this adds a handler whose payload is the requested
            // factor as a double.
            registrar.Add<double>("ZoomTo", ZoomTo);
        }

        private void ZoomTo(double zoomFactor)
        {
            // The target is read from the decorator on each message rather than stored here, so it
            // is always the element the arbiter last recorded.
            IZoomable zoomableElement = (CanExecuteCommandArbiter as CanZoomToArbiterDecorator).Message;
            
            // With no current zoomable element, the message is ignored.
            if (zoomableElement != null)
            {
                zoomableElement.ZoomTo(zoomFactor);
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// The comparison is exact double equality, so an element at 1.0 ticks only the 1.0 child,
        /// and a factor matching no child leaves every child unticked.
        /// </summary>
        private void UpdateChildIsCheckedValues()
        {
            IZoomable zoomableElement = (CanExecuteCommandArbiter as CanZoomToArbiterDecorator).Message;
            foreach (ZoomLevelMenuItemViewModel child in ZoomLevels)
            {
                child.IsChecked = child.ZoomFactor == zoomableElement.ZoomFactor;
            }
        }

        #endregion

        #region Overrides of CommandViewModelBase

        protected override void ExecuteCommand(object parameter)
        {
            // Do nothing - all controllable by arbiter.
        }

        #endregion
    }
}
