using System.Linq;
using System.Windows;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.ViewModel.ToolHandlers
{
    /// <summary>
    /// The pointer: a press selects the item under it (keeping a selection it belongs to), a drag
    /// moves the selection, reshapes a selected connection or draws a selection rectangle, and
    /// dropping selected features on a configurable group transfers them into it. A double-click
    /// opens a group's view or a socket's breakpoint; the right button offers the canvas menu.
    /// </summary>
    internal class PointerToolActionHandler : ToolActionHandler
    {
        #region Static ctor

        /// <summary>
        /// Built once and shared by every handler instance.
        /// </summary>
        private static readonly ContextMenuProxy s_contextMenuSource;

        /// <summary>
        /// The menu is built once and shared by every handler. Entries appear in the order added,
        /// and changing the collection changes the menu everywhere.
        /// </summary>
        static PointerToolActionHandler()
        {
            s_contextMenuSource = CreateBaseProxy();
            var collection = s_contextMenuSource.Collection;
            collection.Add(new MenuItemEntry("DisconnectFeatureMenuItem"));
            collection.Add(new MenuItemEntry("DisconnectConnectorMenuItem"));
            collection.Add(new MenuItemEntry("ReplaceFeatureMenuItem"));
            var filterGroup = new MenuItemGroup(TextResources.MenuItem_Filter_Name);
            var fgc = filterGroup.Collection;
            fgc.Add(new MenuItemEntry("AddFilterMenuItem"));
            fgc.Add(new MenuItemEntry("EditFilterMenuItem"));
            fgc.Add(new MenuItemEntry("RemoveFilterMenuItem"));
            collection.Add(filterGroup);
            collection.Add(new MenuItemSeparator());
            collection.Add(new MenuItemEntry("RerouteConnectionsMenuItem"));
            collection.Add(new MenuItemEntry("RerouteAllConnectionsMenuItem"));
            collection.Add(new MenuItemEntry("AutoLayoutMenuItem"));
            collection.Add(new MenuItemSeparator());
            var debugGroup = new MenuItemGroup(TextResources.MenuItem_Debug_Name);
            var dgc = debugGroup.Collection;
            dgc.Add(new MenuItemEntry("SetBreakpointMenuItem"));
            dgc.Add(new MenuItemEntry("EditBreakpointMenuItem"));
            dgc.Add(new MenuItemEntry("RemoveBreakpointMenuItem"));
            dgc.Add(new MenuItemSeparator());
            dgc.Add(new MenuItemEntry("ToggleEnableBreakpointMenuItem"));
            collection.Add(debugGroup);
            var groupGroup = new MenuItemGroup(TextResources.MenuItem_Grouping_Name);
            var ggc = groupGroup.Collection;
            ggc.Add(new MenuItemEntry("GroupMenuItem"));
            ggc.Add(new MenuItemEntry("RemoteGroupMenuItem"));
            ggc.Add(new MenuItemEntry("TrimMenuItem"));
            ggc.Add(new MenuItemEntry("UngroupMenuItem"));
            collection.Add(groupGroup);
            var orderGroup = new MenuItemGroup(TextResources.MenuItem_Order_Name);
            var ogc = orderGroup.Collection;
            ogc.Add(new MenuItemEntry("BringToFrontMenuItem"));
            ogc.Add(new MenuItemEntry("BringForwardMenuItem"));
            ogc.Add(new MenuItemEntry("SendBackwardMenuItem"));
            ogc.Add(new MenuItemEntry("SendToBackMenuItem"));
            collection.Add(orderGroup);
            collection.Add(new MenuItemSeparator());
            collection.Add(new MenuItemEntry("RevertConnectorNameMenuItem"));
            collection.Add(new MenuItemEntry("ShowUnderlyingConnectorMenuItem"));
            collection.Add(new MenuItemEntry("ShowProxyConnectorMenuItem"));
            collection.Add(new MenuItemSeparator());
            collection.Add(new MenuItemEntry("ImportProjectMenuItem"));
            collection.Add(new MenuItemEntry("SetSelectedPasswordMenuItem"));
            collection.Add(new MenuItemSeparator());
            collection.Add(new MenuItemEntry("CutMenuItem"));
            collection.Add(new MenuItemEntry("CopyMenuItem"));
            collection.Add(new MenuItemEntry("PasteMenuItem"));
            collection.Add(new MenuItemSeparator());
            collection.Add(new MenuItemEntry("DeleteMenuItem"));
        }

        #endregion

        #region Ctor

        private readonly IFeatureTransferer m_transferer;
        private readonly IMessageBoxHelper m_helper;
        private readonly IBreakpointEditor m_breakpointEditor;

        public PointerToolActionHandler(IToolServiceProvider provider, IFrameworkVisualSelectionManager selectionManager,
            IUndoableActionAdder adder, IMediator mediator, IFeatureTransferer transferer, IMessageBoxHelper helper,
            IBreakpointEditor breakpointEditor)
            : base(provider, selectionManager, adder, mediator)
        {
            ArgumentValidator.CheckForNullReference(transferer, "transferer");
            ArgumentValidator.CheckForNullReference(helper, "helper");
            ArgumentValidator.CheckForNullReference(breakpointEditor, "breakpointEditor");

            m_transferer = transferer;
            m_helper = helper;
            m_breakpointEditor = breakpointEditor;
        }

        #endregion

        #region Methods

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);
            registrar.Add<EventInfoBase>("Tool_Pointer_PreviewMouseLeftButtonDown", StartPointerOperation);
            registrar.Add<EventInfoBase>("Tool_Pointer_PreviewMouseRightButtonDown", StartRightButtonPointerOperation);
            registrar.Add<EventInfoBase>("Tool_Pointer_PreviewMouseLeftButtonDoubleClick", ExecuteDoubleClickOperation);
            registrar.Add<EventInfoBase>("Tool_Pointer_PreviewMouseMove", ExecutePointerMoveOperation);
            registrar.Add<EventInfoBase>("Tool_Pointer_PreviewMouseLeftButtonUp", EndPointerOperation);
        }

        /// <summary>
        /// This handler keeps no per-operation state of its own; the drag state lives on Provider.
        /// </summary>
        protected override void ResetInternal()
        {
        }

        public void StartPointerOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info))
                return;

            FrameworkVisualViewModel topLevelVM = GetTopLevelViewModel(info);
            // The move handler uses this to choose between dragging the selection and drawing a
            // selection rectangle.
            Provider.TopmostClickPointViewModel = topLevelVM;
            Provider.LeftMouseButtonIsDown = true;

            var connectionVM = topLevelVM as ConnectionVisualViewModel;
            // On a selected connection with no segment under the pointer, the press changes
            // nothing.
            if (connectionVM != null && connectionVM.IsSelected)
            {
                // A second press on a selected connection grabs the segment under the pointer.
                if (connectionVM.SegmentOrientation != ConnectionLineSegmentOrientation.None)
                {
                    // int.MaxValue keeps the dragged shape above every other visual.
                    Provider.DraggableConnection = new DraggableConnectionViewModel(connectionVM)
                    {
                        ZoomFactor = Provider.ZoomFactor,
                        ZOrder = int.MaxValue,
                    };
                }
            }
            else if (topLevelVM == null)
            {
                // A press on empty canvas clears the selection, and a later move draws a
                // rectangle.
                SelectionManager.ClearSelection();
            }
            else if (!topLevelVM.IsSelected)
            {
                // Pressing an item of the selection keeps the selection, so all of it can be
                // dragged.
                SelectionManager.SetSelection(new[] { topLevelVM });
            }
        }

        public void StartRightButtonPointerOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info))
                return;

            FrameworkVisualViewModel topLevelVM = GetTopLevelViewModel(info);
            // An item already in the selection keeps the whole selection, so the menu applies to
            // all selected items.
            if (topLevelVM != null && !SelectionManagerContains(topLevelVM))
            {
                SelectionManager.SetSelection(new[] { topLevelVM });
            }

            Provider.ContextMenuSource = s_contextMenuSource;
        }

        public void ExecutePointerMoveOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info))
                return;

            Point point = GetPanelPoint(info);
            if (Provider.LeftMouseButtonIsDown)
            {
                DraggableConnectionViewModel draggableConnection = Provider.DraggableConnection;
                FrameworkVisualViewModel topmostVM = Provider.TopmostClickPointViewModel;
                if (draggableConnection != null)
                {
                    // Segment moves snap to the grid so the stored shape stays grid-aligned.
                    ProcessDraggableConnection(draggableConnection, Provider.GetGridAlignedPoint(point.X, point.Y));
                }
                else if (topmostVM != null && topmostVM.CanBePositioned)
                {
                    // A press on an item that cannot be positioned starts neither a drag nor a
                    // rectangle.
                    ProcessSelectionDragOutline(point);
                }
                else if (topmostVM == null)
                {
                    ProcessSelectionRectangle(point);
                }
            }
            else
            {
                // The cast gives null when the pointer is not over a connection, and that null is
                // passed on.
                UpdateCursorNameForConnection(GetTopLevelViewModel(info) as ConnectionVisualViewModel, point, null);
            }
        }

        public void EndPointerOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info))
                return;

            SelectionRectangleViewModel selectionRect = Provider.SelectionRectangle;
            if (selectionRect != null)
            {
                // The rectangle replaces the whole selection with the items inside its area.
                SelectionManager.SetSelection(Provider.GetViewModels(selectionRect.Area));
            }

            SelectionDragOutlineViewModel dragOutline = Provider.SelectionDragOutline;
            if (dragOutline != null)
            {
                // A drop on a valid group transfers the features instead of moving them, so the
                // outline's positions are not applied.
                IFeatureGroup target = GetTransferTarget(info);
                if (target == null)
                {
                    MoveSelectedViewModels(dragOutline);
                }
                else
                {
                    TransferSelectedFeatures(target);
                }
            }

            DraggableConnectionViewModel draggableConnection = Provider.DraggableConnection;
            if (draggableConnection != null)
            {
                // The connection's shape changes only on release; the setter records the reshape
                // for undo.
                draggableConnection.ConnectionVisualViewModel.ShapePoints = ExtractDistinctPoints(draggableConnection);
            }

            // Reached on every release that relates to this provider, whichever branches ran.
            Reset();
        }

        /// <summary>
        /// Opens the view of a double-clicked group, or the breakpoint of a double-clicked socket:
        /// the existing one is edited, otherwise one is added.
        /// </summary>
        public void ExecuteDoubleClickOperation(EventInfoBase info)
        {
            if (!EventInfoRelatesToProvider(info))
                return;

            FrameworkVisualViewModel topLevelVM = GetTopLevelViewModel(info);
            var featureVM = topLevelVM as FeatureVisualViewModel;
            // A feature group is checked before a socket, so opening its view wins.
            var group = featureVM == null ? null : featureVM.Feature as IFeatureGroup;
            if (group != null)
            {
                Mediator.NotifyColleagues<IFeatureGroup>("OpenFeatureGroupView", group);
                return;
            }

            var socketVM = topLevelVM as ISocketVisualViewModel;
            var interruptible = socketVM == null ? null : socketVM.Socket as IInterruptible;
            if (interruptible != null)
            {
                // A null behaviour means the socket has no breakpoint yet.
                if (interruptible.InterruptBehaviour == null)
                {
                    m_breakpointEditor.AddBreakpoint(interruptible);
                }
                else
                {
                    m_breakpointEditor.EditBreakpoint(interruptible);
                }
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The configurable group under the pointer, if it is not itself being dragged and the
        /// dragged features may be transferred into it.
        /// </summary>
        private IFeatureGroup GetTransferTarget(EventInfoBase info)
        {
            // While the project runs nothing is transferred, and the drop moves the selection
            // instead.
            if (ProjectIsRunning)
                return null;

            var targetVM = GetTopLevelViewModel(info) as FeatureVisualViewModel;
            // A selected group is part of what is being dragged, so it cannot receive the drop.
            if (targetVM == null || targetVM.IsSelected)
                return null;

            var target = targetVM.Feature as IConfigurableFeatureGroup;
            IFeature[] features = GetSelectedFeatures();
            // A selection with no features, such as connections only, cannot be transferred.
            if (target == null || features.Length == 0)
                return null;

            return m_transferer.GetCandidateSiblingGroups(features).Contains(target) ? target : null;
        }

        private void TransferSelectedFeatures(IFeatureGroup target)
        {
            var result = m_transferer.TransferToSiblingGroup(GetSelectedFeatures(), target);
            // The result is a set of flags, so this tests only the FeatureNamesChanged bit.
            if ((result & FeatureTransferResult.FeatureNamesChanged) > 0)
            {
                m_helper.ShowFeatureNamesChangedDuringTransferMessage();
            }
        }

        private IFeature[] GetSelectedFeatures()
        {
            // Only features are collected; other selected visuals are left out of the transfer.
            return SelectionManager.SelectedItems.OfType<FeatureVisualViewModel>().Select(vm => vm.Feature).ToArray();
        }

        #endregion
    }
}
