/*
 * Handles the multi-select pointer tool's mouse events, which reach it by name through the
 * mediator. A press records the topmost view model under the pointer and selects it at once. Moves
 * while the left button is down drag a connection, a selection outline or a selection rectangle.
 * The left-button release applies the rectangle or outline and decides whether the pressed item
 * stays selected. State is split between the provider (button flag, topmost view model, rectangle,
 * outline) and one field here that ResetInternal clears.
 */
using System.Windows;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.ViewModel.ToolHandlers
{
    internal class MultiSelectPointerToolActionHandler : ToolActionHandler
    {
        /// <summary>
        /// True only when the current press itself selected the topmost view model. It is false
        /// when that item was already selected, nothing was hit, or the toggle left it unselected.
        /// </summary>
        private bool m_topmostClickPointVMWasSelected;

        public MultiSelectPointerToolActionHandler(IToolServiceProvider provider, IFrameworkVisualSelectionManager selectionManager,
            IUndoableActionAdder adder, IMediator mediator)
            : base(provider, selectionManager, adder, mediator)
        { }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            // Both buttons share the start logic, but only a left-button release is registered.
            registrar.Add<EventInfoBase>("Tool_MSPointer_PreviewMouseLeftButtonDown", StartLeftButtonMultiSelectPointerOperation);
            registrar.Add<EventInfoBase>("Tool_MSPointer_PreviewMouseRightButtonDown", StartRightButtonMultiSelectPointerOperation);
            registrar.Add<EventInfoBase>("Tool_MSPointer_PreviewMouseMove", ExecuteMultiSelectPointerMoveOperation);
            registrar.Add<EventInfoBase>("Tool_MSPointer_PreviewMouseLeftButtonUp", EndMultiSelectPointerOperation);
        }

        protected override void ResetInternal()
        {
            m_topmostClickPointVMWasSelected = false;
        }

        public void StartLeftButtonMultiSelectPointerOperation(EventInfoBase info)
        {
            // The flag is set only when the event belongs to this provider, so moves after an
            // unrelated press are ignored.
            Provider.LeftMouseButtonIsDown = StartMultiSelectPointerOperation(info);
        }

        public void StartRightButtonMultiSelectPointerOperation(EventInfoBase info)
        {
            // The result is discarded, so a right press selects the item but leaves
            // LeftMouseButtonIsDown unchanged and later moves do not drag.
            StartMultiSelectPointerOperation(info);
        }

        private bool StartMultiSelectPointerOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info)) { return false; }

            FrameworkVisualViewModel topLevelViewModel = GetTopLevelViewModel(info);
            Provider.TopmostClickPointViewModel = topLevelViewModel;

            if (topLevelViewModel != null && !topLevelViewModel.IsSelected)
            {
                // To support fluency and simplify logic in the other Is-Selected-Before-Operation criteria
                // methods, raise the selection on the topmost clicked-point view model right away.
                SelectionManager.ToggleSelection(new FrameworkVisualViewModel[] { topLevelViewModel });
                // Read back rather than assumed true, because the toggle might not leave the item
                // selected.
                m_topmostClickPointVMWasSelected = topLevelViewModel.IsSelected;
            }
            else { m_topmostClickPointVMWasSelected = false; }
            return true;
        }

        public void ExecuteMultiSelectPointerMoveOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info)) { return; }
            Point point = GetPanelPoint(info);

            // A connection drag takes precedence. Otherwise a positionable pressed item moves the
            // selection, and anything else, including a press on empty space, draws a rectangle.
            if (Provider.LeftMouseButtonIsDown)
            {
                DraggableConnectionViewModel draggableConnection = Provider.DraggableConnection;
                FrameworkVisualViewModel topmostVM = Provider.TopmostClickPointViewModel;
                if (draggableConnection != null) { ProcessDraggableConnection(draggableConnection, point); }
                else if (topmostVM != null && topmostVM.CanBePositioned) { ProcessSelectionDragOutline(point); }
                else { ProcessSelectionRectangle(point); }		// TopmostClickPointVM null is ambiguous and fluent
            }
        }

        public void EndMultiSelectPointerOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info)) { return; }

            SelectionRectangleViewModel selectionRect = Provider.SelectionRectangle;
            if (selectionRect != null)
            {
                // Every view model inside the rectangle's area goes to ToggleSelection as one
                // group.
                FrameworkVisualViewModel[] viewModels = Provider.GetViewModels(selectionRect.Area);
                SelectionManager.ToggleSelection(viewModels);
            }

            SelectionDragOutlineViewModel dragOutline = Provider.SelectionDragOutline;
            if (dragOutline != null) { MoveSelectedViewModels(dragOutline); }

            // An item that this press selected stays selected. Pressing an item that was already
            // selected deselects it on release, unless the selection was dragged.
            if (Provider.TopmostClickPointViewModel != null && !m_topmostClickPointVMWasSelected && dragOutline == null)
            {
                SelectionManager.ToggleSelection(new FrameworkVisualViewModel[] { Provider.TopmostClickPointViewModel });
            }

            Reset();
        }

        protected override void SetSelectionDragOutlineTopLeft(SelectionDragOutlineViewModel viewModel, double unalignedX, double unalignedY)
        {
            Point gridAlignedPoint = Provider.GetGridAlignedPoint(unalignedX, unalignedY);
            Point startTopLeft = viewModel.StartingTopLeft;
            double deltaX = System.Math.Abs(unalignedX - startTopLeft.X);
            double deltaY = System.Math.Abs(unalignedY - startTopLeft.Y);
            // Movement is locked to the dominant axis. Starting at (100,50) with the pointer at
            // (130,60), deltaX 30 beats deltaY 10, so X comes from the grid-aligned point and Y
            // stays 50. Ties move vertically.
            Point movePoint = deltaX > deltaY ? new Point(gridAlignedPoint.X, startTopLeft.Y) : new Point(startTopLeft.X, gridAlignedPoint.Y);
            viewModel.TopLeft = movePoint;
        }
    }
}
