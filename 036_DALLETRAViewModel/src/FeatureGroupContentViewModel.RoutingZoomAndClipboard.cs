/*
 * Routes connection visuals orthogonally around the other visuals, keeps the scrollable extent,
 * scroll offsets and zoom in step, and handles cut, copy and paste of selected features and
 * connections. During a batch, connections whose connectors move are queued in
 * m_connectionsToReroute and routed together when the batch ends; outside a batch they are routed
 * at once. Routing reads the socket and plug binding points, builds one visibility graph over the
 * obstacle rectangles and all those points, then writes each route back as a TopLeft and relative
 * shape points. ViewSize (the zoomed union of visual bounds) and ViewportBounds both feed
 * PanelSize, which sets the upper limit for the scroll offsets. Paste nests its work inside an
 * undoable transaction, a prompt-free operation and a BatchManager batch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.ToolHandlers;
using DALLETRA.ViewModel.Visuals;
using DALLETRA.ViewModel.Workspace;
using DALLETRA.MvvmCore;
using DALLETRA.OrthogonalRouter;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Features;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.ViewModel.Services;
using DALLETRA.Resources;

namespace DALLETRA.ViewModel
{
    public partial class FeatureGroupContentViewModel : WorkspaceViewModelBase, IWeakEventListener, IZoomable, IToolServiceProvider, IScrollViewer, IConnectorConnectionService,
        IFeatureService, ILimitableService, IInterruptibleService, IVisualOrderService, IAutoLayout, IPrintable, IItemSelector
    {
        #region Miscellaneous Private Methods

        /// <summary>
        /// Routes the given connections as one set against the same obstacles. Distinct keeps a
        /// connection queued twice from being routed twice, but the loop below still visits every
        /// entry, so duplicates receive the same route.
        /// </summary>
        private void RerouteConnections(IEnumerable<ConnectionVisualViewModel> connectionViewModels, Rect[] obstacles)
        {
            // ToArray forces the lazy ExtractConnectionInfos iterator once, so ObtainShapePoints
            // fills in the same ConnectionInfo objects that the loop reads back.
            var connectionInfos = ExtractConnectionInfos(connectionViewModels.Distinct().Select(vm => vm.Connection)).ToArray();
            ObtainShapePoints(connectionInfos, obstacles);
            foreach (var vm in connectionViewModels)
            {
                // Copies the loop variable so the lambda captures this iteration's view model.
                var vmRef = vm;
                // First always finds a match, because ExtractConnectionInfos yields one info for
                // every connection passed in.
                var connectionInfo = connectionInfos.First(ci => ci.Connection == vmRef.Connection);
                vm.TopLeft = connectionInfo.TopLeft;
                vm.ShapePoints = connectionInfo.RelativeShapePoints;
            }
        }

        /// <summary>
        /// Lazily yields one ConnectionInfo per connection, in input order. A connection with a
        /// negative ConnectionNumber gets two default (0,0) binding points and no connector lookup.
        /// </summary>
        private IEnumerable<ConnectionInfo> ExtractConnectionInfos(IEnumerable<Connection> connections)
        {
            foreach (Connection conn in connections)
            {
                if (conn.ConnectionNumber >= 0)
                {
                    var socketViewModel = GetConnectorViewModel(conn.Socket);
                    var plugViewModel = GetConnectorViewModel(conn.Plug);
                    Point socketPoint = socketViewModel.ConnectionBindingPoint;
                    Point plugPoint = plugViewModel.ConnectionBindingPoint;
                    yield return new ConnectionInfo(conn, socketPoint, plugPoint);
                }
                else
                {
                    yield return new ConnectionInfo(conn, new Point(), new Point());
                }
            }
        }

        /// <summary>
        /// Finds the view model that draws a connector. If no feature view model owns the
        /// connector's host, the connector is on the group itself and is looked up among the inner
        /// connector view models. Otherwise the host's plugs are searched first, then its sockets.
        /// Returns null when nothing matches.
        /// </summary>
        private ConnectorVisualViewModel GetConnectorViewModel(IConnector connector)
        {
            ConnectorVisualViewModel connectorViewModel;
            var hostViewModel = VisualViewModels.OfType<FeatureVisualViewModel>().FirstOrDefault(vm => vm.Feature == connector.Host);
            if (hostViewModel == null)
            {
                // Connector hosted by a FeatureGroup
                connectorViewModel = VisualViewModels.OfType<InnerConnectorVisualViewModel>().FirstOrDefault(vm => vm.Connector == connector);
            }
            else
            {
                // Connector hosted by a Feature
                connectorViewModel = hostViewModel.PlugVisualViewModels.FirstOrDefault(vm => vm.Connector == connector);
                if (connectorViewModel == null)
                {
                    connectorViewModel = hostViewModel.SocketVisualViewModels.FirstOrDefault(vm => vm.Connector == connector);
                }
            }
            return connectorViewModel;
        }

        private ILocatable GetHostingLocatable(IConnector connector)
        {
            var featureViewModel = VisualViewModels.OfType<FeatureVisualViewModel>().FirstOrDefault(vm => vm.Feature == connector.Host);
            // The cast gives both operands of ?? the common type ILocatable. The inner connector
            // lookup runs only when no feature view model hosts the connector.
            return (ILocatable)featureViewModel ?? VisualViewModels.OfType<InnerConnectorVisualViewModel>().FirstOrDefault(vm => vm.Connector == connector);
        }

        /// <summary>
        /// Entering a batch creates a fresh queue and hash set, and the non-null queue switches
        /// RerouteAssociatedConnectionsInternal into deferred mode.
        /// </summary>
        private void BatchManager_InBatchChanged(object sender, EventArgs e)
        {
            if (BatchManager.InBatch)
            {
                InitialiseReroutedConnectionList();
                InitialisePendingEndpointChecksHashSet();
                m_visualViewModels.StartBatch();
            }
            else
            {
                // The visual collection's batch is closed before routing, because the obstacles
                // used for routing are read from VisualViewModels.
                m_visualViewModels.EndBatch();
                RerouteConnections();
                EnsureConnectionEndpointBindings();
            }
        }

        private void InitialiseReroutedConnectionList()
        {
            // A non-null list tells RerouteAssociatedConnectionsInternal to queue connections
            // instead of routing them immediately.
            m_connectionsToReroute = new List<ConnectionVisualViewModel>();
        }

        private void InitialisePendingEndpointChecksHashSet()
        {
            m_pendingEndpointChecks = new HashSet<ConnectionVisualViewModel>();
        }

        private void RerouteAssociatedConnections(ConnectorVisualViewModel viewModel)
        {
            RerouteAssociatedConnectionsInternal(viewModel);
        }

        /// <returns>
        /// True if at least one connection has to be routed.
        /// Otherwise false.
        /// </returns>
        private bool RerouteAssociatedConnectionsInternal(ConnectorVisualViewModel viewModel)
        {
            bool result = false;

            // Does nothing during undo/redo or before initialisation, and returns false in those
            // cases.
            if (!m_undoRedoInProgress && m_initialised)
            {
                var associatedConnections = GetAssociatedConnections(viewModel);
                result = associatedConnections.Any();
                if (result)
                {
                    // No queue means no batch is open, so the connections are routed now.
                    // Otherwise they are queued, possibly more than once, and the later Distinct
                    // removes the duplicates.
                    if (m_connectionsToReroute == null)
                    {
                        GetObstaclesAndRerouteConnections(associatedConnections);
                    }
                    else
                    {
                        m_connectionsToReroute.AddRange(associatedConnections);
                    }
                }
            }

            return result;
        }

        private void RerouteConnections()
        {
            // Routes everything queued during the batch, then sets the queue to null to return to
            // immediate routing.
            GetObstaclesAndRerouteConnections(m_connectionsToReroute);
            m_connectionsToReroute = null;
        }
        #endregion
        #region Scrolling and Zooming


        public Rect ViewportBounds
        {
            get { return m_viewportBounds; }
            private set
            {
                // A changed viewport can change PanelSize and so the limit on the scroll offsets.
                if (SetProperty(ref m_viewportBounds, value, () => ViewportBounds))
                {
                    UpdatePanelSize();
                }
            }
        }

        /// <summary>
        /// Starts from new Rect(), which is (0,0,0,0) and not Rect.Empty, so the origin is always
        /// included. Visuals spanning x 100 to 300 give a width of 300, and at zoom 2 a ViewSize
        /// width of 600.
        /// </summary>
        private void UpdateViewSize()
        {
            Rect bounds = new Rect();
            foreach (VisualViewModel vm in VisualViewModels)
            {
                bounds.Union(vm.Bounds);
            }
            ViewSize = new Size(bounds.Width * ZoomFactor, bounds.Height * ZoomFactor);
        }

        public Size ViewSize
        {
            get { return m_viewSize; }
            private set
            {
                if (SetProperty(ref m_viewSize, value, () => ViewSize))
                {
                    UpdatePanelSize();
                }
            }
        }

        /// <summary>
        /// Takes the larger value on each axis, so the panel never shrinks below the viewport. A
        /// viewport of 800x600 with a view of 1200x400 gives a panel of 1200x600.
        /// </summary>
        private void UpdatePanelSize()
        {
            Rect viewPortBounds = ViewportBounds;
            Size viewSize = ViewSize;
            PanelSize = new Size(Math.Max(viewPortBounds.Width, viewSize.Width), Math.Max(viewPortBounds.Height, viewSize.Height));
        }

        public Size PanelSize
        {
            get { return m_panelSize; }
            private set
            {
                SetProperty(ref m_panelSize, value, () => PanelSize);
            }
        }

        /// <summary>
        /// Returns the centre relative to the viewport's own top-left corner. The X and Y of the
        /// bounds are ignored.
        /// </summary>
        public Point Centre
        {
            get
            {
                var bounds = ViewportBounds;
                return new Point(bounds.Width / 2, ViewportBounds.Height / 2);
            }
        }

        public double HorizontalOffset
        {
            get { return m_horizontalOffset; }
            set
            {
                if (m_initialised)
                {
                    // Once initialised, the offset is clamped to [0, PanelSize.Width -
                    // ViewportBounds.Width]. With a panel 1200 wide and a viewport 800 wide, 500
                    // becomes 400 and -10 becomes 0. Before initialisation the value is stored as
                    // given.
                    CoerceOffset(ref value, PanelSize.Width - ViewportBounds.Width);
                }
                SetProperty(ref m_horizontalOffset, value, () => HorizontalOffset);
            }
        }

        public double VerticalOffset
        {
            get { return m_verticalOffset; }
            set
            {
                if (m_initialised)
                {
                    // Clamped the same way as HorizontalOffset, using heights.
                    CoerceOffset(ref value, PanelSize.Height - ViewportBounds.Height);
                }

                SetProperty(ref m_verticalOffset, value, () => VerticalOffset);
            }
        }

        /// <summary>
        /// The lower bound is tested first, and max is checked only when the offset is not
        /// negative.
        /// </summary>
        private void CoerceOffset(ref double offset, double max)
        {
            double min = 0;
            if (offset < min)
            {
                offset = min;
            }
            else
            {
                if (offset > max)
                {
                    offset = max;
                }
            }
        }

        /// <summary>
        /// Routing obstacles include every non-connection visual, each grown by
        /// RouteMaker.ObstacleMargin on all sides so routes keep a gap from shapes.
        /// </summary>
        private Rect[] GetRoutingObstacles()
        {
            return GetObstacles(RouteMaker.ObstacleMargin, false);
        }

        /// <summary>
        /// Positioning obstacles use exact bounds and skip visuals whose TopLeft has not been set
        /// yet.
        /// </summary>
        private Rect[] GetPositioningObstacles()
        {
            return GetObstacles(0, true);
        }

        private Rect[] GetObstacles(double margin, bool excludeNonPositionedViewModels)
        {
            var obstacleViewModels = GetObstacleViewModels();
            if (excludeNonPositionedViewModels)
            {
                obstacleViewModels = obstacleViewModels.Where(vm => vm.TopLeftSet);
            }
            var result = new List<Rect>(obstacleViewModels.Count());
            foreach (FrameworkVisualViewModel vm in obstacleViewModels)
            {
                var bounds = vm.Bounds;
                // Inflate grows each side by the margin. A 100x50 rect at (10,10) with margin 5
                // becomes 110x60 at (5,5).
                bounds.Inflate(margin, margin);
                result.Add(bounds);
            }

            return result.ToArray();
        }

        private IEnumerable<FrameworkVisualViewModel> GetObstacleViewModels()
        {
            // Connections are excluded so that routes never treat other routes as obstacles.
            return VisualViewModels.OfType<FrameworkVisualViewModel>().Except(VisualViewModels.OfType<ConnectionVisualViewModel>());
        }

        private void ObtainShapePoints(ConnectionInfo[] connectionInfos, Rect[] obstacles)
        {
            // A null or empty array leaves nothing to route. Otherwise one visibility graph is
            // built over all endpoints, and every connection is routed through that same graph.
            if (connectionInfos != null && connectionInfos.Length > 0)
            {
                var boundPoints = connectionInfos.SelectMany(pair => new[] { pair.BindingPoint1, pair.BindingPoint2 }).ToArray();
                var routeMaker = new RouteMaker();
                routeMaker.CreateOrthogonalVisibilityGraph(obstacles, boundPoints);
                for (int i = 0; i < connectionInfos.Length; i++)
                {
                    var created = routeMaker.CreateRoute(connectionInfos[i].BindingPoint1, connectionInfos[i].BindingPoint2);
                    // Stores the route in the info object, and RerouteConnections later reads it
                    // back as TopLeft and relative shape points.
                    connectionInfos[i].SetAbsoluteShapePoints(created);
                }
            }
        }

        #region IZoomable Members

        public bool CanZoomIn()
        {
            // Each IZoomable member forwards to m_iZoomableImplementation.
            return m_iZoomableImplementation.CanZoomIn();
        }

        public void ZoomIn()
        {
            m_iZoomableImplementation.ZoomIn();
        }

        public bool CanZoomOut()
        {
            return m_iZoomableImplementation.CanZoomOut();
        }

        public void ZoomOut()
        {
            m_iZoomableImplementation.ZoomOut();
        }

        public void ZoomTo(double zoomFactor)
        {
            m_iZoomableImplementation.ZoomTo(zoomFactor);
        }

        public void ZoomTo(Rect area)
        {
            m_iZoomableImplementation.ZoomTo(area);
        }

        public double ZoomFactor
        {
            get { return m_zoomFactor; }
            set
            {
                // The requested factor is coerced by ZoomService first, so only the coerced value
                // is stored and compared.
                ZoomService.CoerceZoomFactor(ref value);
                if (SetProperty(ref m_zoomFactor, value, () => ZoomFactor))
                {
                    // On a real change, the new factor is pushed to every visual, then ViewSize is
                    // recomputed, which in turn updates PanelSize.
                    UpdateFixedVisuals();
                    UpdateViewSize();
                }
            }
        }

        public double[] ZoomFactors
        {
            get { return ZoomService.ZoomFactors; }
        }

        public void ZoomToFit()
        {
            m_iZoomableImplementation.ZoomToFit();
        }

        public bool CanZoomToSelected()
        {
            return m_iZoomableImplementation.CanZoomToSelected();
        }

        public void ZoomToSelected()
        {
            m_iZoomableImplementation.ZoomToSelected();
        }

        public ICommand AnimatePanAndZoomCommand { get; private set; }

        /// <summary>
        /// Pans and zooms, animating the way based on whether
        /// gliding of operations should occur.
        /// </summary>
        public void PanAndZoom(double targetZoomFactor, double targetHorizontalScrollOffset, double targetVerticalScrollOffset)
        {
            // When gliding is on, the targets are handed to AnimatePanAndZoomCommand as a
            // PanAndZoomInfo.
            if (GlidePanAndZoomOperations)
            {
                var panAndZoomInfo = new PanAndZoomInfo
                    {
                        TargetZoomFactor = targetZoomFactor,
                        TargetHorizontalScrollOffset = targetHorizontalScrollOffset,
                        TargetVerticalScrollOffset = targetVerticalScrollOffset
                    };
                AnimatePanAndZoomCommand.Execute(panAndZoomInfo);
            }
            else
            {
                // The zoom is set before the offsets because the offsets are clamped against
                // PanelSize, which depends on the zoomed ViewSize.
                ZoomFactor = targetZoomFactor;
                HorizontalOffset = targetHorizontalScrollOffset;
                VerticalOffset = targetVerticalScrollOffset;
            }
        }

        #endregion

        private void UpdateFixedVisuals()
        {
            double zoom = ZoomFactor;
            foreach (VisualViewModel vm in VisualViewModels)
            {
                vm.ZoomFactor = zoom;
            }
        }
        #endregion
        #region Command Event Handlers
        protected virtual void HandleKeyPress(EventInfoBase info)
        {
            var keyEventInfo = info as KeyEventInfo;
            // Key auto-repeats are ignored, so holding a key sends only one UpdateActiveTool
            // notification, with a null payload.
            if (EventInfoRelatesToMe(info) && !keyEventInfo.IsRepeat)
            {
                Mediator.NotifyColleagues<object>("UpdateActiveTool", null);
            }
        }
        #endregion

        #region ProjectIsRunning Property
        public bool ProjectIsRunning
        {
            get { return m_projectIsRunning; }
            private set { SetProperty(ref m_projectIsRunning, value, () => ProjectIsRunning); }
        }

        // ReSharper disable once UnusedMember.Local
        // -- Designated to receive an event from the mediator pipeline.
        private void SetProjectIsRunning(bool projectIsRunning)
        {
            ProjectIsRunning = projectIsRunning;
        }

        #endregion

        #region Title Property Update Handling
        private void UpdateTitle(FeatureNameChangeInfo info)
        {
            var group = info.Feature as IFeatureGroup;
            // Reacts only when the renamed feature is a group that is this group or one of its
            // ancestors, since the hierarchical title includes ancestor names.
            if (group != null && FeatureGroup.IsOrIsDescendantOf(group))
            {
                UpdateTitle();
            }
        }

        private void UpdateTitle()
        {
            Title = FeatureGroup.GetHierarchicalName().ToString();
        }
        #endregion
        #region Cut/Paste Handling
        private void CanCutSelectedItems(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cut is disabled while the project runs. Copy, below, is not.
            e.CanExecute = !ProjectIsRunning && SelectionIncludesFeatures();
        }

        private void CutSelectedItems(object sender, ExecutedRoutedEventArgs e)
        {
            // Items are deleted only after the clipboard has loaded, so a serialization failure
            // leaves the selection in place and shows an error.
            if (LoadClipboard())
            {
                DeleteSelectedItems();
            }
            else
            {
                string title = TextResources.MessageBox_Caption_Clipboard;
                string message = TextResources.MessageBox_Text_CannotCut;
                MessageBoxHelper.Show("MessageBox_Error_Ok", title, message);
            }
        }

        private bool LoadClipboard()
        {
            // Keeps only the draggable items and sorts them by ZOrder, so the clipboard arrays
            // keep their stacking order.
            var selection = FrameworkVisualViewModel.FilterDraggableViewModels(m_selectionManager.SelectedItems).OrderBy(vm => vm.ZOrder);
            var features = selection.OfType<FeatureVisualViewModel>().Select(vm => vm.Feature).ToArray();
            var connections = selection.OfType<ConnectionVisualViewModel>().Select(vm => vm.Connection).ToArray();
            try
            {
                FeatureClipboard.LoadClipboard(features, connections);
                return true;
            }
            catch (SerializationException)
            {
                return false;
            }
        }

        private void CanCopySelectedItems(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = SelectionIncludesFeatures();
        }

        private void CopySelectedItems(object sender, ExecutedRoutedEventArgs e)
        {
            if (!LoadClipboard())
            {
                string title = TextResources.MessageBox_Caption_Clipboard;
                string message = TextResources.MessageBox_Text_CannotCopy;
                MessageBoxHelper.Show("MessageBox_Error_Ok", title, message);
            }
        }

        private void CanPasteClipboardContents(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !ProjectIsRunning && FeatureClipboard.CanPaste;
        }

        private void PasteClipboardContents(object sender, ExecutedRoutedEventArgs e)
        {
            // The lambda's result is returned to the undoable transaction. It is true only if a
            // cached SetCurrentProject message exists, and without one the pasted workspace is
            // fetched but not merged.
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(TextResources.UndoableAction_Paste, true, () =>
            {
                bool result = false;
                PromptNegationManager.PerformPromptFreeOperation(() =>
                {
                    BatchManager.Execute(() =>
                    {
                        WorkspaceMergeInfo workspaceInfo = FeatureClipboard.Paste();
                        IFeatureGroup group = FeatureGroup;
                        SetCurrentProjectInfo setCurrentProjectInfo;
                        result = MessageCache.GetMostRecentMessage("SetCurrentProject", out setCurrentProjectInfo);
                        if (result)
                        {
                            Resolver.MergeWorkspaces(group, workspaceInfo);

                            // It is possible that the clipboard features already exist in the group, 
                            // in which case their names need modifying.
                            SetUniqueFeatureNamesPriorToPaste(workspaceInfo.Features, workspaceInfo.Workspace.ChildWorkspaces);

                            try
                            {
                                // m_pasting is set only while the features are added and
                                // connected, and finally clears it even if an add or connect
                                // throws.
                                m_pasting = true;
                                foreach (var feature in workspaceInfo.Features)
                                {
                                    var refreshable = feature as IRefreshable;
                                    if (refreshable != null)
                                    {
                                        refreshable.Refresh(RefreshStrategy.ClearActiveWarningsAndErrors);
                                    }

                                    group.Add(feature);
                                }

                                // Connections are re-made in ascending ConnectionNumber order.
                                var orderedPairs = workspaceInfo.ConnectorPairs.OrderBy(cp => cp.ConnectionNumber);
                                foreach (ConnectorPair pair in orderedPairs)
                                {
                                    pair.Socket.Connect(pair.Plug);
                                }
                            }
                            finally
                            {
                                m_pasting = false;
                            }

                            // The pasted items are selected first, because
                            // MoveSelectionToViewportCentre moves whatever is selected.
                            SelectPastedItems(workspaceInfo.Features, workspaceInfo.ConnectorPairs);
                            MoveSelectionToViewportCentre();
                        }
                    });
                });

                return result;
            });
        }

        /// <summary>
        /// Pastes will preserve the original names as long as they are unique among 
        /// the sibling names.
        /// </summary>
        private void SetUniqueFeatureNamesPriorToPaste(IFeature[] features, Workspace.Workspace[] workspaces)
        {
            // The names array is index-aligned with features, and after SetUniqueFeatureNames each
            // names[i] is used as the new name for features[i].
            var names = features.Select(f => f.Name).ToArray();
            FeatureGroup.SetUniqueFeatureNames(FeatureGroupExtensions.FeatureAction.Create, names);

            for (int i = 0; i < names.Length; i++)
            {
                string oldName = features[i].Name;
                var childFeature = features[i];
                childFeature.Name = names[i];
                UpdateWorkspaceNameIfNecessary(features[i] as IFeatureGroup, workspaces, names[i], oldName);
            }
        }

        private static void UpdateWorkspaceNameIfNecessary(IFeatureGroup group, Workspace.Workspace[] workspaces, string newName, string oldName)
        {
            // Only feature groups have child workspaces. The first workspace carrying the old name
            // is renamed so it stays matched to its group.
            if (group != null)
            {
                var workspace = workspaces.FirstOrDefault(w => w.Name == oldName);
                if (workspace != null)
                {
                    workspace.Name = newName;
                }
            }
        }

        private void SelectPastedItems(IFeature[] features, ConnectorPair[] pairs)
        {
            // Collects the view models of the pasted features and connections and replaces the
            // current selection with them.
            var featureViewModels =
                VisualViewModels.OfType<FeatureVisualViewModel>().Where(vm => features.Contains(vm.Feature)).Cast<FrameworkVisualViewModel>();

            var connections = GetConnections(pairs);
            var connectionViewModels =
                VisualViewModels.OfType<ConnectionVisualViewModel>().Where(vm => connections.Contains(vm.Connection)).Cast<FrameworkVisualViewModel>();

            m_selectionManager.SetSelection(featureViewModels.Concat(connectionViewModels).ToArray());
        }

        private void MoveSelectionToViewportCentre()
        {
            // The viewport centre is converted to panel coordinates so it can be compared with the
            // item positions.
            var centre = Centre;
            centre = GetPanelPoint(centre);

            // Initially just move the selection to the centres of the two points.
            var bounds = SelectionExtent;
            // A selection extent of (100,100,200,100) has its centre at (200,150). With a panel
            // centre of (500,400), every item moves by (300,250).
            var selectionCentre = new Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            var correction = new Vector(centre.X - selectionCentre.X, centre.Y - selectionCentre.Y);
            foreach (FrameworkVisualViewModel vm in m_selectionManager.SelectedItems)
            {
                vm.TopLeft += correction;
            }

            // Then shift the selection so that it does not extend beyond the left or top edge.
            bounds = SelectionExtent;
            double left = bounds.Left;
            double top = bounds.Top;
            correction = GetCorrectionVector(left, top);
            foreach (FrameworkVisualViewModel vm in m_selectionManager.SelectedItems)
            {
                vm.TopLeft += correction;
            }
        }

        private Vector GetCorrectionVector(double x, double y)
        {
            // Only negative coordinates produce a shift. For example, x = -30 and y = 20 give a
            // correction of (30, 0).
            Vector correction = new Vector();
            if (x < 0)
            {
                correction += new Vector(-x, 0);
            }
            if (y < 0)
            {
                correction += new Vector(0, -y);
            }

            return correction;
        }
        #endregion
    }
}
