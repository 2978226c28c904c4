/*
 * Gives the feature group canvas its selection-driven commands, mouse-wheel scrolling, extent
 * calculation for zooming, and navigation that pans, zooms to or selects model objects. It also
 * holds the display settings read from a settings store and answers connector queries and edits
 * (candidates, rerouting, disconnection) for the current selection. Most operations read the
 * current selection from m_selectionManager, and edits to the model run inside UndoableActionAdder
 * transactions, often inside BatchManager.Execute. Connection endpoint checks requested during a
 * batch are queued in m_pendingEndpointChecks and replayed later by
 * EnsureConnectionEndpointBindings. Settings are loaded all together by UpdateSettings, and after
 * that each change notification refreshes only the key it names.
 */
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Connections.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.ToolHandlers;
using DALLETRA.ViewModel.Visuals;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Cinch;
using DALLETRA.Units;
using DALLETRA.ViewModel.Reference;
using Point = System.Windows.Point;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Provides functionality to offer a contextual feature group presentation layer to a given 
    /// application feature implementation.
    /// </summary>
    public partial class FeatureGroupContentViewModel
        : WorkspaceViewModelBase,
          IWeakEventListener,
          IZoomable,
          IToolServiceProvider,
          IScrollViewer,
          IConnectorConnectionService
    {
        #region Model method shims
        /// <summary>
        /// A null pairs array gives an empty array instead of an exception; otherwise each pair
        /// maps to one Connection built from its Socket and Plug, in the same order, so three pairs
        /// give three connections.
        /// </summary>
        Connection[] GetConnections(ConnectorPair[] pairs)
        {
            if(pairs == null) return new Connection[0];

            Connection[] connections = new Connection[pairs.Length];
            for(int i = 0; i < pairs.Length; i++)
            {
                connections[i]
                  = Connection.Create(pairs[i].Socket, pairs[i].Plug);
            }
            return connections;
        }
        #endregion //Model method shims

        #region Binding collection support
        bool SelectionIncludesFeatures()
        {
            // Checks the live selection; the overload below checks a snapshot the caller already
            // holds.
            return SelectionIncludesFeatures(m_selectionManager.SelectedItems);
        }

        bool SelectionIncludesFeatures(FrameworkVisualViewModel[] selectedViewModels)
        {
            // An empty selection gives false.
            return selectedViewModels.OfType<FeatureVisualViewModel>().Any();
        }

        /// <summary>
        /// Lists what the Delete command can act on: connections, inward-facing connectors and
        /// features. The selection is read once so that all three checks see the same items.
        /// </summary>
        bool SelectionIncludesDeletableItems()
        {
            var selected = m_selectionManager.SelectedItems;

            return selected.OfType<ConnectionVisualViewModel>().Any()
                || SelectionIncludesInwardFacingConnectors(selected)
                || SelectionIncludesFeatures(selected);
        }

        bool SelectionIncludesInwardFacingConnectors(FrameworkVisualViewModel[] selectedViewModels)
        {
            return GetSelectedInwardFacingConnectors(selectedViewModels).Any();
        }

        IEnumerable<InnerConnectorVisualViewModel> GetSelectedInwardFacingConnectors(FrameworkVisualViewModel[] selectedViewModels)
        {
            // The Cast is needed so that inputs and outputs share one element type for Concat;
            // inputs come before outputs. The result is lazy, so each enumeration scans the given
            // array again.
            return selectedViewModels.OfType<InwardFacingInputVisualViewModel>().Cast<InnerConnectorVisualViewModel>()
                .Concat(selectedViewModels.OfType<InwardFacingOutputVisualViewModel>());
        }

        void CanDeleteSelectedItems(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete stays disabled while the project runs, even when deletable items are
            // selected.
            e.CanExecute = !ProjectIsRunning && SelectionIncludesDeletableItems();
        }

        void DeleteSelectedItems(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteSelectedItems();
        }

        void DeleteSelectedItems()
        {
            // An empty selection returns before any undo transaction is opened, so no empty undo
            // step is recorded.
            var selected = m_selectionManager.SelectedItems;
            if(selected.Length == 0) return;

            UndoableActionAdder.PerformOperationWithinUndoableTransaction(
                string.Format(TextResources.UndoableAction_DeleteSelectedItems,
                              FeatureGroup.Name),
                                true,
                                () =>
                                {
                                    // The whole deletion runs as a single batch inside the single
                                    // undo transaction, so removing many items forms one undoable
                                    // step.
                                    BatchManager.Execute(() =>
                                        {
                                            // This snapshot feeds both the deletion loop and the
                                            // inward-facing connector lookup below, so both work
                                            // on the same items.
                                            FrameworkVisualViewModel[] viewModels = m_selectionManager.SelectedItems;

                                            // Delete connections and features.
                                            foreach(FrameworkVisualViewModel vm in viewModels)
                                            {
                                                // Connections are undone by disconnecting their
                                                // socket from their plug, and features are removed
                                                // from the group. Other selected types, including
                                                // inward-facing connectors, are skipped in this
                                                // loop.
                                                if(vm is ConnectionVisualViewModel)
                                                {
                                                    var pair = ((ConnectionVisualViewModel)vm).Connection;
                                                    pair.Socket.Disconnect(pair.Plug);
                                                }
                                                else if(vm is FeatureVisualViewModel)
                                                {
                                                    IFeature f = ((FeatureVisualViewModel)vm).Feature;
                                                    FeatureGroup.Remove(f);
                                                }
                                            }

                                            // Delete (or prohibit) inward-facing connectors that are selected.
                                            var inwardFacingConnectors = GetSelectedInwardFacingConnectors(viewModels);

                                            // Inward-facing connectors are not deleted directly.
                                            // Their proxy connectors are looked up on the
                                            // configurable feature group and excluded in one call.
                                            if(inwardFacingConnectors.Any())
                                            {
                                                var cfg = ConfigurableFeatureGroup;
                                                var proxyConnectors
                                                    = inwardFacingConnectors.Select(vm => cfg.GetProxyConnector(vm.Model as IConnector));
                                                cfg.Exclude(proxyConnectors.ToArray());
                                            }
                                        });
                                    // Runs after the batch ends but still inside the transaction,
                                    // so the property grid reflects the deletions. Returning true
                                    // reports the operation as a change, unlike the reroute and
                                    // disconnect operations, which report what actually happened.
                                    UpdatePropertyGrid();
                                    return true;
                                });
        }

        void SelectAllItems(object sender, ExecutedRoutedEventArgs e)
        {
            SelectAllItems();
        }

        protected void SelectAllItems()
        {
            // Replaces the selection with every FrameworkVisualViewModel on the canvas. Visual
            // view models of other types are left out.
            var vmses = VisualViewModels.OfType<FrameworkVisualViewModel>().ToArray();
            m_selectionManager.SetSelection(vmses);
        }
        #endregion

        #region Scrolling support
        protected virtual void ScrollVertically(EventInfoBase info)
        {
            // Ignores events meant for other panels. info is expected to be a MouseWheelEventInfo
            // when it relates to this panel.
            if(EventInfoRelatesToMe(info))
            {
                var e = info as MouseWheelEventInfo;
                // The delta is scaled and subtracted, so a positive (forward) wheel delta lowers
                // the offset. For example, a delta of 120 with a factor of 0.5 would lower
                // VerticalOffset by 60.
                VerticalOffset -= e.Delta * s_scrollFactor;
            }
        }

        protected virtual void ScrollHorizontally(EventInfoBase info)
        {
            if(EventInfoRelatesToMe(info))
            {
                var e = info as MouseWheelEventInfo;
                // Same scaling and sign as vertical scrolling, applied to the horizontal offset.
                HorizontalOffset -= e.Delta * s_scrollFactor;
            }
        }
        #endregion //Scrolling support

        #region Command bindings
        /// <summary>
        /// Gets a command binding collection for use by the containing view.
        /// </summary>
        public CommandBindingCollection BindingCollection { get; private set; }

        void CreateBindingCollection()
        {
            // Maps the standard Cut, Copy, Paste, Delete and SelectAll commands onto this view
            // model for the view to attach. SelectAll has no can-execute handler, so WPF treats it
            // as always executable.
            var bc = new CommandBindingCollection();
            bc.Add(new CommandBinding(ApplicationCommands.Cut,
                                      CutSelectedItems,
                                      CanCutSelectedItems));
            bc.Add(new CommandBinding(ApplicationCommands.Copy, 
                                      CopySelectedItems,
                                      CanCopySelectedItems));
            bc.Add(new CommandBinding(ApplicationCommands.Paste, 
                                      PasteClipboardContents,
                                      CanPasteClipboardContents));
            bc.Add(new CommandBinding(ApplicationCommands.Delete,
                                      DeleteSelectedItems,
                                      CanDeleteSelectedItems));
            bc.Add(new CommandBinding(ApplicationCommands.SelectAll,
                                      SelectAllItems));
            BindingCollection = bc;
        }
        #endregion Command bindings

        #region Context menu creation
        /// <summary>
        /// Gets the context menu source. If this value is null then no context menu should be 
        /// shown by a controlling view.
        /// </summary>
        public ContextMenuProxy ContextMenuSource
        {
            get { return m_contextMenuSource; }
            set
            {
                // SetProperty stores the value and raises a change notification named after the
                // ContextMenuSource property, so a bound view can show or hide its menu.
                SetProperty(ref m_contextMenuSource, value, () => ContextMenuSource);
            }
        }
        #endregion //Context menu creation

        #region Zoomable methods
        public Rect TotalExtent
        {
            get
            {
                // The bounds of every visual view model on the canvas; an empty canvas gives
                // Rect.Empty.
                return GetExtent(VisualViewModels.ToArray());
            }
        }

        public Rect SelectionExtent
        {
            get
            {
                // The bounds of the current selection only; no selection gives Rect.Empty.
                return GetExtent(m_selectionManager.SelectedItems);
            }
        }

        /// <summary>
        /// Rect is a value type, so Union grows this local copy and leaves the view models' Bounds
        /// untouched. For example, (0,0,10,10) united with (20,5,10,10) gives (0,0,30,15).
        /// </summary>
        Rect GetExtent(VisualViewModel[] viewModels)
        {
            if(viewModels.Length == 0)
            {
                return Rect.Empty;
            }

            Rect rect = viewModels[0].Bounds;
            for(int i = 1; i < viewModels.Length; i++)
            {
                rect.Union(viewModels[i].Bounds);
            }
            return rect;
        }
        #endregion

        #region ILocalisable Members
        public Point GetGridAlignedPoint(double x, double y)
        {
            // Grid alignment is done entirely by LocationHelper; this view model only forwards the
            // coordinates.
            return LocationHelper.GetGridAlignedPoint(x, y);
        }
        #endregion

        #region IPropertySetter meta functionality
        void PanAndZoomToObject(object target)
        {
            // Wraps the single target in an array and pans and zooms to it without changing the
            // selection.
            PanAndZoomToObjects(new[] {target});
        }

        void PanAndZoomToObjects(object[] targets)
        {
            PanZoomAndOrSelectObjects(targets, true, false);
        }

        void SelectObjects(object[] targets)
        {
            // Selects only; the view keeps its current pan and zoom.
            PanZoomAndOrSelectObjects(targets, false, true);
        }

        void PanZoomAndSelectObjects(object[] targets)
        {
            PanZoomAndOrSelectObjects(targets, true, true);
        }

        /// <summary>
        /// A single connector target resolves to its hosted connector visual if one exists. Any
        /// other targets resolve to every visual whose Model is among them. If nothing matches, the
        /// method returns before showing the panel or touching the selection.
        /// </summary>
        void PanZoomAndOrSelectObjects(object[] targets, bool panAndZoom, bool select)
        {
            HostedConnectorVisualViewModel hvm = FindSingleHostedConnector(targets);
            FrameworkVisualViewModel[] viewModels;
            if(hvm == null)
            {
                viewModels
                  = FindMany<FrameworkVisualViewModel>(
                      vm => targets.Contains(vm.Model)).ToArray();
                if(viewModels.Length == 0)
                    return;
            }
            else
            {
                viewModels = new[] {hvm};
            }

            //Show the panel. Strange things can happen if we have a canvas with no size!
            Show();

            // Selection is set straight away; only the zoom waits for the panel.
            if(select) m_selectionManager.SetSelection(viewModels);

            if(panAndZoom)
            {
                // The zoom waits until the panel has loaded, because extents and scroll-viewer
                // geometry need a laid-out canvas. The model-space extent is turned into a
                // scroll-viewer rectangle before zooming.
                InvokeWhenPanelIsLoaded(
                    () =>
                    {
                        Rect viewModelExtent = GetExtent(viewModels);
                        viewModelExtent = GetScrollViewerRect(viewModelExtent);
                        ZoomTo(viewModelExtent);
                    });
            }
        }

        void PanAndZoomToConnection(Connection connection)
        {
            // Matching uses == on the Connection. If no visual matches, nothing happens, not even
            // Show. The selection is never changed here.
            ConnectionVisualViewModel viewModel
                = Find<ConnectionVisualViewModel>(vm => vm.Connection == connection);
            if(viewModel != null)
            {
                Show();
                InvokeWhenPanelIsLoaded(
                    () =>
                    {
                        Rect viewModelExtent = GetExtent(new[] {viewModel});
                        viewModelExtent = GetScrollViewerRect(viewModelExtent);
                        ZoomTo(viewModelExtent);
                    });
            }
        }

        void PanZoomAndOrHighlightConnection(Connection connection, bool panAndZoom, bool highlight)
        {
        }
        #endregion //IPropertySetter meta functionality

        HostedConnectorVisualViewModel FindSingleHostedConnector(object[] targets)
        {
            // Returns a visual only when exactly one target is given and it is an IConnector. A
            // null result, including one from FindHostedConnectorViewModel, makes the caller fall
            // back to matching visuals by model.
            return targets.Length == 1
                ? targets[0] is IConnector
                    ? FindHostedConnectorViewModel((IConnector) targets[0])
                    : null
                : null;
        }

        void SetSelectedFeatureTemplate(FeatureTemplateViewModel viewModel)
        {
            m_selectedFeatureTemplateViewModel = viewModel;
        }

        void SetProjectAssimilationInProgress(bool inProgress)
        {
            m_assimilationInProgress = inProgress;
        }

        void DeselectHostedConnectorVisualViewModel(HostedConnectorVisualViewModel vm)
        {
            // The contains check matters because ToggleSelection would otherwise add an unselected
            // item; with it, this call can only remove.
            if(m_selectionManager.SelectedItems.Contains(vm))
            {
                m_selectionManager.ToggleSelection(new FrameworkVisualViewModel[] { vm });
            }
        }

        void EnsureConnectionEndpointBindings(ConnectionVisualViewModel viewModel)
        {
            //Test for validity: this method can be called in response to FeatureGroup events which occur whilst/just before
            //the feature group/connection is being removed.
            var vm = Find<ConnectionVisualViewModel>(vm2 => vm2.Connection == viewModel.Connection);
            if (vm != null)
                EnsureConnectionEndpointBindingsWhenAppropriate(vm);
        }

        void EnsureConnectionEndpointBindingsWhenAppropriate(ConnectionVisualViewModel viewModel)
        {
            // During a batch, the check is queued so that it runs against the final layout rather
            // than a half-finished one.
            if(BatchManager.InBatch)
            {
                m_pendingEndpointChecks.Add(viewModel);
            }
            else
            {
                EnsureConnectionEndpointBindingInternal(viewModel);
            }
        }

        void EnsureConnectionEndpointBindingInternal(ConnectionVisualViewModel viewModel)
        {
            // Only one connection is passed in, so exactly one info is the normal case. If none is
            // produced, the endpoints are left as they are.
            var infos = ExtractConnectionInfos(new[] {viewModel.Connection}).ToArray();
            if(infos.Length == 1)
            {
                var connInfo = infos[0];
                EnsureConnectionEndpointsAlignWithBindingPoints(viewModel, connInfo);
            }
        }

        void EnsureConnectionEndpointBindings()
        {
            // Replays the checks queued during a batch, in the order they were queued. A null list
            // means nothing is pending, and the list is set to null afterwards so no check runs
            // twice.
            var t = m_pendingEndpointChecks;
            if(t != null)
            {
                foreach(var viewModel in t)
                {
                    EnsureConnectionEndpointBindingInternal(viewModel);
                }
            }

            m_pendingEndpointChecks = null;
        }

        void SetTypeBrowserScreeningInProgress(bool screeningInProgress)
        {
            m_screeningInProgress = screeningInProgress;
        }

        #region Settings management
        /// <summary>
        /// Loads every setting once, in a fixed order. Each key string used by these Update methods
        /// must match the matching case in BaseSettingsStore_ValueChanged, or later changes to that
        /// key will be missed.
        /// </summary>
        void UpdateSettings(IBaseSettingsStore store)
        {
            UpdateAllowNonGuaranteedTransmissionConnections(store);
            UpdateFeatureGroupContentVisualRank(store);
            UpdateShowGrid(store);
            UpdateMaximumGridCellSize(store);
            UpdateCellSubdivisionCount(store);
            UpdateGridLineWeight(store);
            UpdateGridLineColour(store);
            UpdateShowScrollBars(store);
            UpdateGlidePanAndZoomOperations(store);
        }

        void UpdateAllowNonGuaranteedTransmissionConnections(IBaseSettingsStore store)
        {
            // ConnectorsAreCandidates reads this flag to choose between plug.CanConnect and the
            // stricter Candidate result.
            AllowNonGuaranteedTransmissionConnections 
                = store.GetValue<bool>("AllowNonGuaranteedTransmissionConnections");
        }

        void UpdateFeatureGroupContentVisualRank(IBaseSettingsStore store)
        {
            // Unlike the other settings, Rank is assigned inside a BatchManager batch.
            BatchManager.Execute(
                () => { Rank = store.GetValue<VisualRank>("FeatureGroupContentVisualRank"); });
        }

        public VisualRank Rank
        {
            get { return m_rank; }
            // The setter is private; Rank only changes through the settings store.
            private set { SetProperty(ref m_rank, value, () => Rank); }
        }

        void UpdateShowGrid(IBaseSettingsStore store)
        {
            ShowGrid = store.GetValue<bool>("ShowGrid");
        }

        /// <summary>
        /// Gets or sets whether or not a grid is to be displayed in this context.
        /// </summary>
        public bool ShowGrid
        {
            get { return m_showGrid; }
            private set
            {
                // Like the other grid settings, the setter is private and raises change
                // notification through SetProperty so the view redraws.
                SetProperty(ref m_showGrid, value, () => ShowGrid);
            }
        }

        bool SnapToGrid { get; set; }

        void UpdateMaximumGridCellSize(IBaseSettingsStore store)
        {
            MaximumGridCellSize = store.GetValue<double>("MaximumGridCellSize");
        }

        /// <summary>
        /// Gets or sets the maximum (diameter, height/width) size (in model space) for cells.
        /// </summary>
        /// <value>
        /// The size of the maximum grid cell.
        /// </value>
        public double MaximumGridCellSize
        {
            get { return m_maximumGridCellSize; }
            private set
            {
                // Measured in model space, as the summary says, not in screen pixels.
                SetProperty(ref m_maximumGridCellSize, value, () => MaximumGridCellSize);
            }
        }

        void UpdateCellSubdivisionCount(IBaseSettingsStore store)
        {
            CellSubdivisionCount = store.GetValue<int>("CellSubdivisionCount");
        }

        /// <summary>
        /// Gets or sets the number of subdivision lines (not a physical line)
        /// </summary>
        /// <value>
        /// The cell subdivision count.
        /// </value>
        public int CellSubdivisionCount
        {
            get { return m_cellSubdivisionCount; }
            private set
            {
                // Stored as read from the store; no range check is applied here.
                SetProperty(ref m_cellSubdivisionCount, value, () => CellSubdivisionCount);
            }
        }

        void UpdateGridLineWeight(IBaseSettingsStore store)
        {
            GridLineWeight = store.GetValue<double>("GridLineWeight");
        }

        /// <summary>
        /// Gets or sets the stroke (fuzziness) / line weight for each grid cell
        /// </summary>
        /// <value>
        /// The grid line weight.
        /// </value>
        public double GridLineWeight
        {
            get { return m_gridLineWeight; }
            private set
            {
                SetProperty(ref m_gridLineWeight, value, () => GridLineWeight);
            }
        }

        void UpdateGridLineColour(IBaseSettingsStore store)
        {
            // The colour is kept as the store's string, and turning it into a brush is left to
            // whatever binds to it.
            GridLineColour = store.GetValue<string>("GridLineColour");
        }

        /// <summary>
        /// Gets or sets the grid line colour.
        /// </summary>
        /// <value>
        /// The grid line colour.
        /// </value>
        public string GridLineColour
        {
            get { return m_gridLineColour; }
            private set
            {
                SetProperty(ref m_gridLineColour, value, () => GridLineColour);
            }
        }

        void UpdateShowScrollBars(IBaseSettingsStore store)
        {
            ShowScrollBars = store.GetValue<bool>("ShowScrollBars");
        }

        /// <summary>
        /// Gets or sets a value indicating whether to show scroll bars.
        /// </summary>
        /// <value>
        /// <c>true</c> if show scroll bars; otherwise, <c>false</c>.
        /// </value>
        public bool ShowScrollBars
        {
            get { return m_showScrollBars; }
            private set
            {
                SetProperty(ref m_showScrollBars, value, () => ShowScrollBars);
            }
        }

        void UpdateGlidePanAndZoomOperations(IBaseSettingsStore store)
        {
            // GlidePanAndZoomOperations is an auto-property, so setting it raises no change
            // notification; readers get the current value only when they ask for it.
            GlidePanAndZoomOperations = store.GetValue<bool>("GlidePanAndZoomOperations");
        }

        /// <summary>
        /// Gets or sets a value indicating whether to glide pan and zoom operations.
        /// </summary>
        /// <value>
        /// <c>true</c> if glide pan and zoom operations; otherwise, <c>false</c>.
        /// </value>
        public bool GlidePanAndZoomOperations { get; private set; }

        void BaseSettingsStore_ValueChanged(object sender, Events.EventArgs<string> args)
        {
            // sender must be the settings store that raised the event, because the new value is
            // read back from it. args.Data carries the name of the changed key.
            var store = (IBaseSettingsStore) sender;
            // Keys not listed here are ignored, so adding a setting needs a case here as well as a
            // call in UpdateSettings.
            switch(args.Data)
            {
                case "AllowNonGuaranteedTransmissionConnections":
                    UpdateAllowNonGuaranteedTransmissionConnections(store);
                    break;
                case "FeatureGroupContentVisualRank":
                    UpdateFeatureGroupContentVisualRank(store);
                    break;
                case "ShowGrid":
                    UpdateShowGrid(store);
                    break;
                case "MaximumGridCellSize":
                    UpdateMaximumGridCellSize(store);
                    break;
                case "CellSubdivisionCount":
                    UpdateCellSubdivisionCount(store);
                    break;
                case "GridLineWeight":
                    UpdateGridLineWeight(store);
                    break;
                case "GridLineColour":
                    UpdateGridLineColour(store);
                    break;
                case "ShowScrollBars":
                    UpdateShowScrollBars(store);
                    break;
                case "GlidePanAndZoomOperations":
                    UpdateGlidePanAndZoomOperations(store);
                    break;
            }
        }
        #endregion
        #region IConnectorConnectionService members
        public IConnector SelectedConnector
        {
            get
            {
                // Exactly one selected connector visual gives its connector. An empty selection, a
                // multiple selection or a non-connector visual gives null; for example, two
                // selected connectors give null here but both connectors from SelectedConnectors.
                var selectedItems = m_selectionManager.SelectedItems;
                return selectedItems.Length != 1
                    ? null
                    : selectedItems[0] is ConnectorVisualViewModel
                        ? ((ConnectorVisualViewModel) selectedItems[0]).Connector
                        : null;
            }
        }

        public IConnector[] SelectedConnectors
        {
            get
            {
                // Non-connector visuals in the selection are skipped, so a mixed selection still
                // yields its connectors.
                return m_selectionManager.SelectedItems.OfType<ConnectorVisualViewModel>()
                    .Select(vm => vm.Connector)
                    .ToArray();
            }
        }

        public IConnector[] GetConnectedConnectors(IConnector connector)
        {
            // The ISocket test comes first, so an object that is both a socket and a plug is
            // treated as a socket. Anything else gives an empty array.
            if(connector is ISocket)
            {
                return ((ISocket) connector).GetPlugs();
            }
            if(connector is IPlug)
            {
                return ((IPlug) connector).GetSockets();
            }
            return new IConnector[0];
        }

        /// <summary>
        /// Gets an array of connectors with which a given connector may connect.
        /// </summary>
        /// <param name="connector">The connector connection candidates are to be sort for.</param>
        /// <returns>An array of IConnector instances.</returns>
        public IConnector[] GetCandidatesForConnection(IConnector connector)
        {
            // For a socket, every plug is gathered, filtered through ConnectorsAreCandidates, and
            // plugs already connected to this socket are removed with Except. The plug branch
            // mirrors this with sockets.
            if(connector is ISocket)
            {
                ISocket socket = (ISocket) connector;

                var plugs = new List<IPlug>();
                GetAllPlugs(plugs);

                return plugs.Where(p => ConnectorsAreCandidates(p, socket)).Except(socket.GetPlugs()).ToArray();
            }
            if(connector is IPlug)
            {
                IPlug plug = (IPlug) connector;

                var sockets = new List<ISocket>();
                GetAllSockets(sockets);

                return sockets.Where(s => ConnectorsAreCandidates(plug, s)).Except(plug.GetSockets()).ToArray();
            }
            return new IConnector[0];
        }

        bool ConnectorsAreCandidates(IPlug plug, ISocket socket)
        {
            // When non-guaranteed transmission connections are allowed, any connection the plug
            // accepts counts. Otherwise only a CanConnectResult of Candidate counts.
            if(AllowNonGuaranteedTransmissionConnections)
                return plug.CanConnect(socket);

            return plug.GetCanConnectResult(socket) == CanConnectResult.Candidate;
        }

        public void RerouteConnections(IConnector connector)
        {
            // A null connector, or one with no visual on this canvas, returns without opening a
            // transaction, so no empty undo step is recorded.
            if(connector == null) return;
            var cvvm = GetConnectorViewModel(connector);
            if(cvvm != null)
            {
                UndoableActionAdder.PerformOperationWithinUndoableTransaction(
                    string.Format(TextResources.UndoableAction_RerouteConnectorConnections,
                                    connector.GetHierarchicalName().ToString()),
                                  true,
                                  () => RerouteAssociatedConnectionsInternal(cvvm));
            }
        }

        public void RerouteConnections(IConnector[] connectors)
        {
            if(connectors == null) return;
            // All connectors are rerouted in one undo transaction. A connector with no visual on
            // this canvas is skipped.
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(
                TextResources.UndoableAction_RerouteConnections,
                true,
                () =>
                    {
                        bool changed = false;
                        foreach(var connector in connectors)
                        {
                            var cvvm = GetConnectorViewModel(connector);
                            if(cvvm != null)
                            {
                                // The non-short-circuit |= makes every connector reroute even
                                // after one has already reported a change.
                                changed |= RerouteAssociatedConnectionsInternal(cvvm);
                            }
                        }
                        return changed;
                    });
        }

        public void Disconnect(IConnector connector)
        {
            if(connector == null)
                return;

            UndoableActionAdder.PerformOperationWithinUndoableTransaction(
                string.Format(TextResources.UndoableAction_Disconnect, connector.GetHierarchicalName().ToString()),
                true,
                () =>
                    {
                        // Reports a change only when Disconnect returns a non-empty array, so
                        // disconnecting an unconnected connector reports no change.
                        IConnector[] disconnected = connector.Disconnect();
                        return disconnected != null && disconnected.Length > 0;
                    });
        }

        public void Disconnect(IConnector[] connectors)
        {
            if(connectors == null)
                return;

            UndoableActionAdder.PerformOperationWithinUndoableTransaction(
                TextResources.UndoableAction_DisconnectConnectors,
                true,
                () =>
                    {
                        // All connectors are disconnected in one transaction, and |= keeps the
                        // loop disconnecting each one after the first success.
                        bool disconnected = false;
                        foreach(var connector in connectors)
                        {
                            var dc = connector.Disconnect();
                            disconnected |= dc != null && dc.Length > 0;
                        }
                        return disconnected;
                    });
        }
        #endregion
    }
}
