using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Cinch;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.MvvmCore.UndoRedo;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.ToolHandlers;
using DALLETRA.ViewModel.UndoableActions;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.TransformFramework.Connections;
using Size = System.Windows.Size;
using DALLETRA.Resources;
using System.Windows.Resources;
using System.Runtime.Remoting;
using DALLETRA.OrthogonalRouter;
using DALLETRA.Common.Extensions;
namespace DALLETRA.ViewModel
{
    public partial class FeatureGroupContentViewModel : WorkspaceViewModelBase, IWeakEventListener, IZoomable, IToolServiceProvider, IScrollViewer, INotifyPropertyChanged,
        IConnectorConnectionService, IConnectorService, IConnectionService, IFeatureService, ILimitableService, IInterruptibleService,
        IVisualOrderService, IPrintable, IAutoLayout, IItemSelector
    {
        /// <summary>
        /// Whether the mouse was captured since it last LostMouseCaptureEvent was fired.
        /// </summary>
        bool m_mouseCaptured;
        private bool m_mouseLeftButtonOperationStarted;
        /// <summary>
        /// Keeps track of outward-facing connectors that are proxies for inner connectors for the purpose of undo/redo.
        /// </summary>
        WeakReference[] m_outwardFacingProxies;
        BatchingSynchronisedObservableCollection<VisualViewModel> m_visualViewModels;
        IZoomable m_iZoomableImplementation;
        List<ToolActionHandler> m_toolActionHandlers;
        FrameworkVisualSelectionManager m_selectionManager;
        bool m_undoRedoInProgress;
        bool m_panelLoaded;
        Queue<Action> m_pendingActions;

        /// <summary>
        /// Backing field for the <see cref="ScrollViewerContent"/> property.
        /// </summary>
        object m_scrollViewerContent;

        /// <summary>
        /// Backing field for the <see cref="ActiveTool"/> property.
        /// </summary>
        ITool m_activeTool;

        /// <summary>
        /// Backing field for the active tool at the beginning of an input operation, so that
        /// mouse-up can be executed even if the active tool has changed since mouse-down was executed.
        /// </summary>
        ITool m_activeToolAtStartOfOperation;

        /// <summary>
        /// Backing field for the <see cref="CursorName"/> property.
        /// </summary>
        string m_cursorName;

        /// <summary>
        /// Records if the view model has been initialised. This prevents RunParameterError presentation
        /// for the view model properties being reset in the PostDeserialize method being sent to the user.
        /// </summary>
        bool m_initialised;

        /// <summary>
        /// Records the top-most visual view models at a given click point, for use in visual order tool operations.
        /// </summary>
        FrameworkVisualViewModel[] m_viewModelsAtClickPoint;

        /// <summary>
        /// Records the visual view models that interesect the last selection rectangle, for use in visual order tool operations.
        /// </summary>
        FrameworkVisualViewModel[] m_viewModelsInSelectionRectangle;

        #region Subscriber members
        FeatureGroupEventSubscriber m_featureGroupSubscriber;
        ConfigurableGroupEventSubscriber m_configurableGroupSubscriber;
        #endregion

        /// <summary>
        /// Backing field for the LastMouseButtonUpPanelPoint property.
        /// </summary>
        Point? m_lastMouseButtonUpPanelPoint;

        /// <summary>
        /// A flag we set when we're adding an inward facing connector.
        /// </summary>
        private bool m_addingInwardFacingConnector;

        /// <summary>
        /// Connections awaiting check to ensure that both endpoints are present.
        /// </summary>
        private HashSet<ConnectionVisualViewModel> m_pendingEndpointChecks;

        /// <summary>
        /// Connections that need to be rerouted.
        /// </summary>
        private List<ConnectionVisualViewModel> m_connectionsToReroute;

        /// <summary>
        /// Bounds of the viewport relative to the panel.
        /// Origin of this rectangle is the same as that of the view port.
        /// </summary>
        Rect m_viewportBounds;

        Size m_viewSize = new Size(0, 0);
        // Access only in PanelSize property in order to ensure that it is always non-zero.
        Size m_panelSize = new Size(0, 0);
        double m_horizontalOffset;
        double m_verticalOffset;
        bool m_projectIsRunning;
        bool m_pasting;

        /// <summary>
        /// The FeatureGroupContentViewModel's local ContextMenuSource, which is shared between 
        /// context menus for the same feature group, for instance if a user had two tabs displaying 
        /// the group.
        /// </summary>
        ContextMenuProxy m_contextMenuSource;

        FeatureTemplateViewModel m_selectedFeatureTemplateViewModel;
        bool m_assimilationInProgress;
        bool m_screeningInProgress;

        /// <summary>
        /// Rank identifier to be appointed to the next visual view model added.
        /// </summary>
        VisualRank m_rank;

        private bool m_showGrid;
        private double m_maximumGridCellSize;
        private int m_cellSubdivisionCount;
        private double m_gridLineWeight;
        private string m_gridLineColour;
        private bool m_showScrollBars;

        public ICommand HandlePreviewKeyDownEventCommand { get; private set; }
        private void ExecuteHandlePreviewKeyDownEventCommand(EventToCommandArgs args)
        {
            PerformViewportActiveToolAction(args, (tool, point) =>
            {
                var eventInfo = KeyEventInfo.Create(this, args.EventArgs as KeyEventArgs);
                tool.Execute(ToolAction.PreviewKeyDown, eventInfo);
            });
        }

        public ICommand HandlePreviewKeyUpEventCommand { get; private set; }
        private void ExecuteHandlePreviewKeyUpEventCommand(EventToCommandArgs args)
        {
            PerformViewportActiveToolAction(args, (tool, point) =>
            {
                var eventInfo = KeyEventInfo.Create(this, args.EventArgs as KeyEventArgs);
                tool.Execute(ToolAction.PreviewKeyUp, eventInfo);
            });
        }

        public ICommand HandlePreviewMouseWheelEventCommand { get; private set; }
        private void ExecuteHandlePreviewMouseWheelEventCommand(EventToCommandArgs args)
        {
            PerformViewportActiveToolAction(args, (tool, point) =>
            {
                var eventArgs = args.EventArgs as MouseWheelEventArgs;
                var eventInfo = MouseWheelEventInfo.Create(this, eventArgs);
                eventInfo.Position = point;
                tool.Execute(ToolAction.PreviewMouseWheel, eventInfo);
                // The wheel is marked handled so the hosting scroll viewer does not also scroll;
                // the active tool decides what the wheel does.
                eventArgs.Handled = true;
            });
        }

        public ICommand HandleGotMouseCaptureEventCommand { get; private set; }
        private void ExecuteHandleGotMouseCaptureEventCommand(EventToCommandArgs args)
        {
            Point point;

            if (CanProcessInputAction(args, out point))
            {
                ScrollViewerCursorName = CursorName;
                // Only captures gained while the pointer is inside the viewport show the tool's
                // cursor; a lost capture always resets to the arrow.
                m_mouseCaptured = true;
            }
        }

        public ICommand HandleLostMouseCaptureEventCommand { get; private set; }
        private void ExecuteHandleLostMouseCaptureEventCommand(EventToCommandArgs args)
        {
            ScrollViewerCursorName = "Arrow";
            m_mouseCaptured = false;
        }

        public ICommand HandlePreviewMouseLeftButtonDownEventCommand { get; private set; }
        private void ExecuteHandlePreviewMouseLeftButtonDownEventCommand(EventToCommandArgs args)
        {
            PerformViewportActiveToolAction(args, (tool, point) =>
            {
                // Marks that the left-button operation began inside the viewport, so mouse-up
                // records a panel point only for clicks that started here.
                m_mouseLeftButtonOperationStarted = true;
                m_activeToolAtStartOfOperation = ActiveTool;
                var eventArgs = args.EventArgs as MouseButtonEventArgs;
                var eventInfo = MouseButtonEventInfo.Create(this, eventArgs);
                eventInfo.Position = point;
                // Stored in panel coordinates, which are independent of scroll offset, so that it
                // stays valid while the view scrolls.
                LastMouseLeftButtonDownPanelPoint = GetPanelPoint(point);

                (args.Sender as UIElement).CaptureMouse();

                // Some tools need to receive both down events. Forward specific commands instead of toolaction.mousedown.
                if (eventInfo.ClickCount == 1)
                    tool.Execute(ToolAction.PreviewMouseLeftButtonDown, eventInfo);
                else if (eventInfo.ClickCount == 2)
                    tool.Execute(ToolAction.PreviewMouseLeftButtonDoubleClick, eventInfo);
            });
        }

        public ICommand HandlePreviewMouseRightButtonDownEventCommand { get; private set; }
        private void ExecuteHandlePreviewMouseRightButtonDownEventCommand(EventToCommandArgs args)
        {
            PerformViewportActiveToolAction(args, (tool, point) =>
            {
                var eventArgs = args.EventArgs as MouseButtonEventArgs;
                var eventInfo = MouseButtonEventInfo.Create(this, eventArgs);
                eventInfo.Position = point;
                tool.Execute(ToolAction.PreviewMouseRightButtonDown, eventInfo);
            });
        }

        public ICommand HandlePreviewMouseMoveEventCommand { get; private set; }
        private void ExecuteHandlePreviewMouseMoveEventCommand(EventToCommandArgs args)
        {
            PerformActiveToolAction(args, (tool) =>
            {
                var eventArgs = args.EventArgs as MouseEventArgs;
                Point point;
                // Mouse move is forwarded even outside the viewport, so a drag keeps updating
                // after the pointer leaves the panel.
                GetMousePosition(args, out point);
                var eventInfo = MouseEventInfo.Create(this, eventArgs);
                eventInfo.Position = point;
                tool.Execute(ToolAction.PreviewMouseMove, eventInfo);
            });
        }

        public ICommand HandlePreviewMouseLeftButtonUpEventCommand { get; private set; }
        private void ExecuteHandlePreviewMouseLeftButtonUpEventCommand(EventToCommandArgs args)
        {
            // Operate regardless of whether the mouse is over the view port.
            PerformActiveToolAction(args, (tool) =>
            {
                try
                {
                    var eventArgs = args.EventArgs as MouseButtonEventArgs;
                    Point point;
                    GetMousePosition(args, out point);
                    var eventInfo = MouseButtonEventInfo.Create(this, eventArgs);
                    eventInfo.Position = point;
                    // The mouse-up point is stored only when mouse-down happened inside the
                    // viewport, because new features are placed at this point.
                    if (m_mouseLeftButtonOperationStarted)
                        StoreLastMouseUpPosition(point);
                    // If mouse-down never reached this view (pressed elsewhere, released here), no
                    // start tool was recorded, so the current tool receives the release instead.
                    m_activeToolAtStartOfOperation = m_activeToolAtStartOfOperation ?? tool;
                    // Mouse-up goes to the tool that received mouse-down, even if ActiveTool has
                    // changed since, so that tool can finish its operation.
                    m_activeToolAtStartOfOperation.Execute(ToolAction.PreviewMouseLeftButtonUp, eventInfo);
                    // Cleared so the next operation records its own start tool; a stale value
                    // would send a later mouse-up to a tool that never saw mouse-down.
                    m_activeToolAtStartOfOperation = null;
                    (args.Sender as UIElement).ReleaseMouseCapture();
                }
                finally
                {
                    // Reset in finally so that a throwing tool does not leave the flag set and
                    // make a later stray mouse-up record a panel point.
                    m_mouseLeftButtonOperationStarted = false;
                }
            });
        }

        private void StoreLastMouseUpPosition(Point scrollViewerPoint)
        {
            // While screening is in progress, clicks do not move the point where new features
            // appear.
            if (!m_screeningInProgress)
            {
                m_lastMouseButtonUpPanelPoint = GetPanelPoint(scrollViewerPoint);
            }
        }        

        private void ClearLastMouseUpPosition()
        {
            m_lastMouseButtonUpPanelPoint = null;
        }

        /// <summary>
        /// Only events for this view's own feature group clear the point; events from other groups
        /// leave it in place.
        /// </summary>
        private void ClearLastMouseUpPositionIfRelevant(IFeatureGroup group)
        {
            // The last mouse-up panel point is a window of opportunity in which new features appear at clicked locations.
            // if it is a not cleared when the mouse button goes up, then a new window is taken as soon as the mouse
            // button releases - which we do not want if the user does not click on the panel.
            if (group == FeatureGroup)
            {
                ClearLastMouseUpPosition();
            }
        }

        public ICommand HandlePreviewMouseRightButtonUpEventCommand { get; private set; }
        private void ExecuteHandlePreviewMouseRightButtonUpEventCommand(EventToCommandArgs args)
        {
            PerformActiveToolAction(args, (tool) =>
            {
                var eventArgs = args.EventArgs as MouseButtonEventArgs;
                Point point;
                GetMousePosition(args, out point);
                // Right-button up records the point on every release, unlike left-button up, which
                // needs a matching down.
                StoreLastMouseUpPosition(point);
                var eventInfo = MouseButtonEventInfo.Create(this, eventArgs);
                // The event info has its Position set here, like the other mouse handlers.
                eventInfo.Position = point;
                tool.Execute(ToolAction.PreviewMouseRightButtonUp, eventInfo);
            });
        }

        private void PerformActiveToolAction(EventToCommandArgs args, Action<ITool> action)
        {
            var tool = ActiveTool;
            if (tool != null)
                action.Invoke(tool);
        }
        
        /// <summary>
        /// Runs the action only when there is an active tool and the input either has no position
        /// or lies inside the viewport, passing the position relative to the sender.
        /// </summary>
        private void PerformViewportActiveToolAction(EventToCommandArgs args, Action<ITool, Point> action)
        {
            PerformActiveToolAction(args, (tool) =>
            {
                Point point;
                // The tool null check repeats the one in PerformActiveToolAction, so the action
                // never receives a null tool.
                if (tool != null && CanProcessInputAction(args, out point))
                    action.Invoke(tool, point);
            });
        }

        private bool CanProcessInputAction(EventToCommandArgs args, out Point point)
        {
            // Input without a mouse position (keyboard events, or a sender that is not an
            // IInputElement) is always processed; mouse input only when it falls within the
            // viewport.
            return (!GetMousePosition(args, out point) || PointIsWithinViewport(point));
        }

        /// <summary>
        /// Returns false, with a default point, when the sender is not an IInputElement or the
        /// event carries no mouse data, such as key events.
        /// </summary>
        private static bool GetMousePosition(EventToCommandArgs args, out Point point)
        {
            var sender = args.Sender as IInputElement;
            var eventArgs = args.EventArgs as MouseEventArgs;
            if (sender == null || eventArgs == null)
            {
                point = new Point();
                return false;
            }
            point = eventArgs.GetPosition(sender);
            return true;
        }

        private void AddFeatureVisualViewModel(FeatureGroupEventArgs args)
        {
            AddFeatureVisualViewModel(args.Feature);
            UndoableActionAdder.TryAddUndoableAction<AddFeatureUndoableAction>(args.Feature, FeatureGroup);
        }

        /// <summary>
        /// Adds a visual view model for the given <see cref="IFeature"/>, located at the last
        /// left mouse button up position
        /// </summary>
        /// <param name="feature">Feature to add view model for.</param>
        private void AddFeatureVisualViewModel(IFeature feature)
        {
            // The new visual is added straight away, but rerouting waits until the batch ends so
            // that all visuals added in one batch are checked together.
            FeatureVisualViewModel fvm = AddFeatureVisualViewModelWithoutCoincidenceCheck(feature);
            // Visuals added while undoing or redoing are not checked; their connections come back
            // with the routes they had before.
            if (!m_undoRedoInProgress && SettingsStore.GetValue<bool>("AutomaticallyRerouteOccludedConnections"))
            {
                m_addedViewModels.Add(fvm);
                // Because the operation is unique per batch, adding many visuals in one batch
                // still runs the reroute only once, over everything collected in
                // m_addedViewModels.
                BatchManager.PerformUniquePostBatchOperation(RerouteCoincidentConnections);
            }
            BatchManager.PostBatchReloadBreakpoints();
        }

        private FeatureVisualViewModel AddFeatureVisualViewModelWithoutCoincidenceCheck(IFeature feature)
        {
            FeatureVisualViewModel fvm;

            // A cached visual from an earlier removal is reused as it was, with its location and
            // z-order; only new visuals are placed and ordered.
            if (!ViewModelCache.TryGetViewModel(feature, out fvm))
            {
                fvm = new FeatureVisualViewModel(feature, UndoableActionAdder, BatchManager, Mediator);
                fvm.SizeChanged += FrameworkVisualViewModel_SizeChanged;
                // When SetProperties succeeds the visual already has a location; otherwise it is
                // placed at a free location relative to the last mouse-up point.
                if (fvm.SetProperties(Resolver))
                {
                    // If the visual is being reconstructed it was loaded from asset, so it already has a location.
                    // If the visual is being reconstructed, it was most likely not visible anyway.
                    // The only other time that the UI is being initialised (m_initialised is false) is when the user
                    // clicks the 'New' tab button or double-clicks the 'treeview'. Placing the VVM at the last mouse-up
                    // point works in both of these scenarios.
                    if (m_initialised)
                        fvm.ZOrder = GetAddedVisualZOrder(fvm);
                }
                else
                {
                    fvm.TopLeft = GetAddedVisualViewModelPanelLocation(fvm.Bounds.Size, new Point(), Adjacency.ToRight);
                    fvm.ZOrder = GetAddedVisualZOrder(fvm);
                }
            }
            
            // Applied to both new and cached visuals, since a cached visual may have been removed
            // at a different zoom.
            fvm.ZoomFactor = ZoomFactor;
            VisualViewModels.Add(fvm);
            return fvm;
        }

        private bool CanAutomaticallyRerouteOccludedConnections()
        {
            return !m_assimilationInProgress
                && !m_undoRedoInProgress
                && !m_pasting
                && SettingsStore.GetValue<bool>("AutomaticallyRerouteOccludedConnections");
        }

        private void RerouteCoincidentConnections()
        {
            // The added visuals are tested against every framework visual, so connections that
            // pass under a new visual are found and rerouted around the obstacles.
            var connections = m_intersectIdentifier.GetIntersectingConnections(m_addedViewModels.ToArray(), VisualViewModels.OfType<FrameworkVisualViewModel>().ToArray());
            GetObstaclesAndRerouteConnections(connections);
            // Cleared after rerouting so the next batch checks only the visuals it adds.
            m_addedViewModels.Clear();
        }

        /// <summary>
        /// Performs an inward api changing for an outward-facing API.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void PerformInwardFacingApiChanging(ApiChangingEventArgs args)
        {
            var cfg = ConfigurableFeatureGroup;
            // While a connector is being added inward no proxies are recorded; the removal branch
            // of PerformInwardFacingApiChange relies on this array being set beforehand.
            if (m_addingInwardFacingConnector || cfg == null)
                return;
            var removedConnectors = args.PlugsToBeRemoved.Cast<IConnector>().Concat(
                args.SocketsToBeRemoved).ToArray();
            if (removedConnectors.Any())
                m_outwardFacingProxies = removedConnectors.Select(c => cfg.GetProxyConnector(c)).Select(c => new WeakReference(c)).ToArray();
        }

        /// <summary>
        /// Performs an inward api changed for an outward-facing API.
        /// </summary>
        /// <param name="args">Event arguments.</param>
        private void PerformInwardFacingApiChange(ApiChangedEventArgs args)
        {
            var cfg = ConfigurableFeatureGroup;
            var addedConnectors = args.AddedPlugs.Cast<IConnector>().Concat(
                args.AddedSockets).ToArray();
            if (m_addingInwardFacingConnector)
            {
                // Exactly one connector must be added in this mode; Single throws on none or on
                // several.
                var newConnector = addedConnectors.Single();
                AddInwardFacingConnectorVisualViewModel(newConnector);
                // The new connector is selected so the user can go on working with the connector
                // they just added.
                this.SelectViewModel<ConnectorVisualViewModel>(newConnector);
                var proxyConnector = cfg.GetProxyConnector(newConnector);
                // The undo action records the proxy connector, the outward-facing one, instead of
                // the inner connector that was added.
                UndoableActionAdder.TryAddUndoableAction<AddOutwardFacingConnectorUndoableAction>(proxyConnector, cfg);
            }
            else
            {
                #region Setting the proxy connectors
                if (addedConnectors.Any())
                {
                    foreach (IConnector connector in addedConnectors)
                        AddInwardFacingConnectorVisualViewModel(connector);
                    var proxyConnectors = addedConnectors.Select(c => cfg.GetProxyConnector(c)).ToArray();
                    UndoableActionAdder.TryAddUndoableAction<IncludeOutwardFacingConnectorsUndoableAction>(proxyConnectors, cfg);
                }

                var removedConnectors = args.RemovedPlugs.Cast<IConnector>().Concat(
                    args.RemovedSockets).ToArray();
                if (removedConnectors.Any())
                {
                    // Visuals are taken out of the selection before removal so the selection never
                    // holds visuals that are no longer shown.
                    var removedViewModels = FindMany<InnerConnectorVisualViewModel>(vm => removedConnectors.Contains(vm.Connector));
                    //remove the removed-inward-facing-connector-view models
                    m_selectionManager.Remove(removedViewModels.Where(vm => vm.IsSelected));
                    foreach (var removedViewModel in removedViewModels)
                    {
                        // The handler is detached before caching so a cached visual does not
                        // resize the view while it is not displayed.
                        removedViewModel.SizeChanged -= FrameworkVisualViewModel_SizeChanged;
                        // Cached by model so undo can restore the same visual through
                        // ViewModelCache.TryGetViewModel.
                        ViewModelCache.Add(removedViewModel.Model, removedViewModel);
                        VisualViewModels.Remove(removedViewModel);
                    }
                    // Recomputed after removal because the removed visuals may have set the extent
                    // of the panel.
                    UpdateViewSize();
                    // Relies on PerformInwardFacingApiChanging having filled the array; a target
                    // that has been collected becomes a null entry.
                    var underlyingConnectors = m_outwardFacingProxies.Select(wr => wr.Target as IConnector).ToArray();
                    // Cleared so that proxies from this change are never reused for a later
                    // removal.
                    m_outwardFacingProxies = null;
                    UndoableActionAdder.TryAddUndoableAction<ExcludeOutwardFacingConnectorsUndoableAction>(underlyingConnectors, cfg);
                    BatchManager.PostBatchReloadBreakpoints();
                }
                #endregion                
            }
        }

        /// <summary>
        /// Adds the given inward-facing-API connector to the visual view models.
        /// </summary>
        /// <param name="connector">Connector to add view model for.</param>
        private void AddInwardFacingConnectorVisualViewModel(IConnector connector)
        {
            InnerConnectorVisualViewModel ivm = AddInwardFacingConnectorVisualViewModelWithoutCoincidenceCheck(connector);

            // Follows the same rule as AddFeatureVisualViewModel: reroute after the batch, and
            // skip this during undo and redo.
            if (!m_undoRedoInProgress && SettingsStore.GetValue<bool>("AutomaticallyRerouteOccludedConnections"))
            {
                m_addedViewModels.Add(ivm);
                BatchManager.PerformUniquePostBatchOperation(RerouteCoincidentConnections);
            }
            BatchManager.PostBatchReloadBreakpoints();
        }

    }
}
