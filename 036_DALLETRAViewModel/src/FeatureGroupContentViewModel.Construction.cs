using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.OrthogonalRouter;
using DALLETRA.Resources;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.ToolHandlers;
using DALLETRA.ViewModel.UndoableActions;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Construction, mediator registration, the connection and feature bookkeeping driven by
    /// model events, placement and z-order of added visuals, endpoint alignment, auto-layout and
    /// select-all.
    /// </summary>
    public partial class FeatureGroupContentViewModel : WorkspaceViewModelBase, IWeakEventListener, IZoomable, IToolServiceProvider, IScrollViewer, IConnectorConnectionService,
        IFeatureService, ILimitableService, IInterruptibleService, IVisualOrderService, IAutoLayout, IPrintable, IItemSelector
    {
        #region Fields

        /// <summary>
        /// Visuals added during the current batch, checked for coincident connections when it
        /// ends.
        /// </summary>
        List<FrameworkVisualViewModel> m_addedViewModels = new List<FrameworkVisualViewModel>();

        /// <summary>
        /// Connections created before post-initialisation; RationaliseAllConnectionShapePoints
        /// takes them up once layout has happened and then drops the list.
        /// </summary>
        List<ConnectionResolverResult> m_earlyConnections = new List<ConnectionResolverResult>();

        IntersectIdentifier m_intersectIdentifier = new IntersectIdentifier();
        ZOrderManager m_zOrderManager;
        string m_scrollViewerCursorName;
        double m_zoomFactor = 1.0;

        #endregion

        #region Construction

        /// <summary>
        /// Initialises a new instance of the <see cref="FeatureGroupContentViewModel"/> class: the
        /// canvas of one feature group.
        /// </summary>
        /// <param name="group">The feature group shown.</param>
        /// <param name="container">The editor services.</param>
        /// <param name="filterEditor">The filter editor used for limitable features.</param>
        /// <param name="viewModelCache">The cache of visuals of removed models, reused on undo.</param>
        public FeatureGroupContentViewModel(IFeatureGroup group, IServiceContainer container, IFilterEditor filterEditor, IViewModelCache viewModelCache)
            : base(container.Mediator)
        {
            ArgumentValidator.CheckForNullReference(group, "group");
            ArgumentValidator.CheckForNullReference(filterEditor, "filterEditor");
            ArgumentValidator.CheckForNullReference(viewModelCache, "viewModelCache");

            FeatureGroup = group;
            Container = container;
            FilterEditor = filterEditor;
            ViewModelCache = viewModelCache;

            m_visualViewModels = new BatchingSynchronisedObservableCollection<VisualViewModel>();
            m_zOrderManager = new ZOrderManager(m_visualViewModels);

            var cache = MessageCache;
            CreateSelectionManager();
            SubscribeToCache(cache);
            CreateToolActionHandlers(cache);
            SetCommands();
            CreateBindingCollection();

            m_featureGroupSubscriber = new FeatureGroupEventSubscriber(this);
            m_configurableGroupSubscriber = new ConfigurableGroupEventSubscriber(this);
            Subscribe(group);

            BatchManager.Subscribe(BatchManager_InBatchChanged);
            var store = SettingsStore;
            store.ValueChanged += BaseSettingsStore_ValueChanged;
            UpdateSettings(store);

            UpdateTitle();
            AddViewModelsForExistingComponents();
            UpdateViewSize();
        }

        private void CreateSelectionManager()
        {
            m_selectionManager = new FrameworkVisualSelectionManager { BatchManager = BatchManager };
            m_selectionManager.SelectionChanged += SelectionManager_SelectionChanged;
        }

        /// <summary>
        /// Takes up the sticky messages sent before this view model existed.
        /// </summary>
        private void SubscribeToCache(IMostRecentMessageCache cache)
        {
            ITool tool;
            if (cache.GetMostRecentMessage("SetActiveTool", out tool))
            {
                SetActiveTool(tool);
            }
            bool inProgress;
            if (cache.GetMostRecentMessage("ProjectRunning", out inProgress))
            {
                SetProjectIsRunning(inProgress);
            }
            if (cache.GetMostRecentMessage("ProjectAssimilationInProgress", out inProgress))
            {
                SetProjectAssimilationInProgress(inProgress);
            }
            FeatureTemplateViewModel template;
            if (cache.GetMostRecentMessage("SelectedFeatureTemplateChanged", out template))
            {
                SetSelectedFeatureTemplate(template);
            }
        }

        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            registrar.Add<object>("UndoRedoStarted", UndoRedoStarted);
            registrar.Add<object>("UndoRedoEnded", UndoRedoEnded);
            registrar.Add<ITool>("SetActiveTool", SetActiveTool);
            registrar.Add<bool>("ProjectRunning", SetProjectIsRunning);
            registrar.Add<bool>("ProjectAssimilationInProgress", SetProjectAssimilationInProgress);
            registrar.Add<bool>("TypeBrowserScreeningRequired", SetTypeBrowserScreeningInProgress);
            registrar.Add<FeatureTemplateViewModel>("SelectedFeatureTemplateChanged", SetSelectedFeatureTemplate);
            registrar.Add<EventInfoBase>("Tool_All_PreviewKeyPress", HandleKeyPress);
            registrar.Add<EventInfoBase>("Tool_VerticalScroll_PreviewWheel", ScrollVertically);
            registrar.Add<EventInfoBase>("Tool_HorizontalScroll_PreviewWheel", ScrollHorizontally);
            registrar.Add<object>("PanAndZoomToObject", PanAndZoomToObject);
            registrar.Add<object[]>("PanAndZoomToObjects", PanAndZoomToObjects);
            registrar.Add<object[]>("SelectObjects", SelectObjects);
            registrar.Add<object[]>("PanZoomAndSelectObjects", PanZoomAndSelectObjects);
            registrar.Add<Connection>("PanAndZoomToConnection", PanAndZoomToConnection);
            registrar.Add<HostedConnectorVisualViewModel>("HostedConnectorVisualViewModelRemoved", DeselectHostedConnectorVisualViewModel);
            registrar.Add<FeatureNameChangeInfo>("FeatureNameChanged", UpdateTitle);
            registrar.Add<ConnectionVisualViewModel>("EnsureConnectionEndpointBinding", EnsureConnectionEndpointBindings);
            registrar.Add<ConnectorVisualViewModel>("RerouteAssociatedConnections", RerouteAssociatedConnections);
            registrar.Add<IFeatureGroup>("AboutToAddNonLocationalFeature", ClearLastMouseUpPositionIfRelevant);
            registrar.Add<ConnectorPair>("ConnectionCreated", AddConnection);
            registrar.Add<ConnectorPair>("ConnectionDeleted", RemoveConnection);
        }

        #endregion

        #region Connections and features following the model

        /// <summary>
        /// Gives a connection made in this group its visual, and records its creation for undo.
        /// Connections between connectors shown elsewhere are left to that view.
        /// </summary>
        private void AddConnection(ConnectorPair pair)
        {
            if (FeatureGroup == null || GetConnectorViewModel(pair.Socket) == null || GetConnectorViewModel(pair.Plug) == null)
            {
                return;
            }
            Connection connection = Connection.Create(pair.Socket, pair.Plug);
            if (Find<ConnectionVisualViewModel>(vm => vm.Connection == connection) == null)
            {
                if (m_earlyConnections != null)
                {
                    // Not laid out yet: the binding points are still unknown.
                    CreateNonValidatedConnectionViewModel(connection);
                }
                else
                {
                    CreateConnectionViewModel(connection);
                }
            }
            UndoableActionAdder.TryAddUndoableAction<CreateConnectionUndoableAction>(connection, Mediator);
        }

        private ConnectionVisualViewModel CreateConnectionViewModel(Connection connection)
        {
            var vm = new ConnectionVisualViewModel(connection, UndoableActionAdder, Mediator);
            vm.ZOrder = GetAddedVisualZOrder(vm);
            vm.ZoomFactor = ZoomFactor;
            VisualViewModels.Add(vm);

            // Inside a batch the route waits for the batch to end, with the rest.
            if (m_connectionsToReroute != null)
            {
                m_connectionsToReroute.Add(vm);
            }
            else
            {
                GetObstaclesAndRerouteConnections(new[] { vm });
            }
            return vm;
        }

        /// <summary>
        /// Takes away the visual of a connection broken in this group, and records the deletion,
        /// with the connection's place among the socket's connections, for undo.
        /// </summary>
        private void RemoveConnection(ConnectorPair pair)
        {
            var viewModels = FindMany<ConnectionVisualViewModel>(vm => vm.Connection.Socket == pair.Socket && vm.Connection.Plug == pair.Plug);
            if (viewModels.Length == 0)
            {
                return;
            }
            foreach (var vm in viewModels)
            {
                m_selectionManager.Remove(vm);
                VisualViewModels.Remove(vm);
                vm.Discard();
            }
            UpdateViewSize();
            UndoableActionAdder.TryAddUndoableAction<DeleteConnectionUndoableAction>(viewModels[0].Connection, pair.ConnectionNumber, Mediator);
        }

        /// <summary>
        /// Takes away the visual of a feature removed from the group; the visual is cached so that
        /// undo brings it back where it was.
        /// </summary>
        private void RemoveFeature(FeatureGroupEventArgs args)
        {
            IFeature feature = args.Feature;
            var viewModel = Find<FeatureVisualViewModel>(vm => vm.Feature == feature);
            if (viewModel != null)
            {
                m_selectionManager.Remove(viewModel);
                viewModel.SizeChanged -= FrameworkVisualViewModel_SizeChanged;
                ViewModelCache.Add(feature, viewModel);
                VisualViewModels.Remove(viewModel);
                UpdateViewSize();
            }
            UndoableActionAdder.TryAddUndoableAction<RemoveFeatureUndoableAction>(feature, FeatureGroup, Mediator);
            BatchManager.PostBatchReloadBreakpoints();
        }

        /// <summary>
        /// Adds the visual of an inward-facing connector of the group, reusing a cached one.
        /// </summary>
        private InnerConnectorVisualViewModel AddInwardFacingConnectorVisualViewModelWithoutCoincidenceCheck(IConnector connector)
        {
            InnerConnectorVisualViewModel ivm;
            if (!ViewModelCache.TryGetViewModel(connector, out ivm))
            {
                var socket = connector as ISocket;
                ivm = socket != null
                    ? new InwardFacingInputVisualViewModel(socket, UndoableActionAdder, Mediator, BatchManager)
                    : new InwardFacingOutputVisualViewModel((IPlug)connector, UndoableActionAdder, Mediator, BatchManager);
                if (ivm.SetProperties(Resolver, FeatureGroup))
                {
                    if (m_initialised)
                        ivm.ZOrder = GetAddedVisualZOrder(ivm);
                }
                else
                {
                    ivm.TopLeft = GetAddedVisualViewModelPanelLocation(ivm.Size, new Point(), Adjacency.ToRight);
                    ivm.ZOrder = GetAddedVisualZOrder(ivm);
                }
            }
            // The handler is detached whenever a visual is cached, so it is attached on reuse too.
            ivm.SizeChanged += FrameworkVisualViewModel_SizeChanged;
            ivm.ZoomFactor = ZoomFactor;
            VisualViewModels.Add(ivm);
            return ivm;
        }

        /// <summary>
        /// A visual that changes size moves its connectors, so the view size and the ends of its
        /// connections are brought up to date.
        /// </summary>
        private void FrameworkVisualViewModel_SizeChanged(object sender, EventArgs e)
        {
            UpdateViewSize();
            var connectorViewModels = new List<ConnectorVisualViewModel>();
            var feature = sender as FeatureVisualViewModel;
            if (feature != null)
            {
                connectorViewModels.AddRange(feature.PlugVisualViewModels);
                connectorViewModels.AddRange(feature.SocketVisualViewModels);
            }
            var connector = sender as ConnectorVisualViewModel;
            if (connector != null)
            {
                connectorViewModels.Add(connector);
            }
            foreach (var vm in connectorViewModels.SelectMany(c => GetAssociatedConnections(c)).Distinct())
            {
                EnsureConnectionEndpointBindingsWhenAppropriate(vm);
            }
        }

        #endregion

        #region Placement, z-order and endpoints

        /// <summary>
        /// Finds free room for a visual of the given size on the side asked for, near the last
        /// point clicked on the panel (offset as given), or near the top left of the viewport.
        /// </summary>
        private Point GetAddedVisualViewModelPanelLocation(Size size, Point offset, Adjacency adjacency)
        {
            Point nearTo = m_lastMouseButtonUpPanelPoint ?? GetPanelPoint(new Point());
            nearTo.Offset(offset.X, offset.Y);
            var finder = new SpaceFinder
            {
                ObstacleMargin = RouteMaker.ObstacleMargin,
                DistanceTariff = 1,
                SatisfiesAdjacencyRequirementTariff = 100
            };
            Point location = finder.Locate(size, nearTo, adjacency, GetPositioningObstacles());
            CoercePoint(ref location);
            return location;
        }

        /// <summary>
        /// A newly added visual goes above everything already on the canvas.
        /// </summary>
        protected int GetAddedVisualZOrder(VisualViewModel viewModel)
        {
            return m_zOrderManager.GetTopZOrder(viewModel) + 1;
        }

        /// <summary>
        /// Moves the ends of a connection's shape onto the current binding points of its
        /// connectors, keeping the first and last segments orthogonal; a shape too short to adjust
        /// is routed afresh.
        /// </summary>
        private void EnsureConnectionEndpointsAlignWithBindingPoints(ConnectionVisualViewModel viewModel, ConnectionInfo info)
        {
            Point[] relative = viewModel.ShapePoints;
            if (relative == null || relative.Length < 2)
            {
                GetObstaclesAndRerouteConnections(new[] { viewModel });
                return;
            }
            Point topLeft = viewModel.TopLeft;
            Point[] points = relative.Select(p => new Point(p.X + topLeft.X, p.Y + topLeft.Y)).ToArray();
            int last = points.Length - 1;
            if (points[0] == info.BindingPoint1 && points[last] == info.BindingPoint2)
            {
                return;
            }
            MoveEnd(points, 0, 1, info.BindingPoint1);
            MoveEnd(points, last, last - 1, info.BindingPoint2);
            info.SetAbsoluteShapePoints(points);
            viewModel.TopLeft = info.TopLeft;
            viewModel.ShapePoints = info.RelativeShapePoints;
        }

        private static void MoveEnd(Point[] points, int end, int next, Point target)
        {
            Point endPoint = points[end];
            Point nextPoint = points[next];
            // The neighbour follows along the segment's own axis, so the segment stays horizontal
            // or vertical.
            if (points.Length > 2)
            {
                if (endPoint.Y == nextPoint.Y)
                {
                    nextPoint.Y = target.Y;
                }
                else if (endPoint.X == nextPoint.X)
                {
                    nextPoint.X = target.X;
                }
                points[next] = nextPoint;
            }
            points[end] = target;
        }

        #endregion

        #region IWeakEventListener

        /// <summary>
        /// This view model registers with no weak event manager, so no event is handled here.
        /// </summary>
        public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return false;
        }

        #endregion

        #region IAutoLayout

        /// <summary>
        /// Lays the features and inward-facing connectors out by how they are connected, as one
        /// undoable step, and then routes every connection again.
        /// </summary>
        public void AutoLayout()
        {
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(TextResources.UndoableAction_AutoLayout, true, () =>
            {
                var entities = VisualViewModels.OfType<FrameworkVisualViewModel>()
                    .Where(vm => vm.CanBePositioned && !(vm is ConnectionVisualViewModel))
                    .ToArray();
                LayoutHelper.Layout(GetEntityConnections(entities));
                GetObstaclesAndRerouteConnections(VisualViewModels.OfType<ConnectionVisualViewModel>().ToArray());
                return entities.Length > 0;
            });
        }

        /// <summary>
        /// For each entity, the entities feeding it and those it feeds, with connection counts.
        /// </summary>
        private EntityConnections[] GetEntityConnections(FrameworkVisualViewModel[] entities)
        {
            var result = entities.Select(e => new EntityConnections
            {
                Entity = e,
                InputEntities = new List<ConnectedEntity>(),
                OutputEntities = new List<ConnectedEntity>()
            }).ToArray();
            var byEntity = result.ToDictionary(ec => ec.Entity);
            foreach (var connection in VisualViewModels.OfType<ConnectionVisualViewModel>().Select(vm => vm.Connection))
            {
                // Data flows from the socket to the plug.
                var from = GetHostingLocatable(connection.Socket);
                var to = GetHostingLocatable(connection.Plug);
                EntityConnections fromEntry;
                EntityConnections toEntry;
                if (from == null || to == null || from == to || !byEntity.TryGetValue(from, out fromEntry) || !byEntity.TryGetValue(to, out toEntry))
                {
                    continue;
                }
                Count(fromEntry.OutputEntities, to);
                Count(toEntry.InputEntities, from);
            }
            return result;
        }

        private static void Count(List<ConnectedEntity> list, ILocatable other)
        {
            int index = list.FindIndex(ce => ce.Other == other);
            if (index < 0)
            {
                list.Add(new ConnectedEntity { Other = other, ConnectionCount = 1 });
            }
            else
            {
                var entry = list[index];
                entry.ConnectionCount++;
                list[index] = entry;
            }
        }

        #endregion

        #region IItemSelector

        public void SelectAllFeatures()
        {
            m_selectionManager.SetSelection(VisualViewModels.OfType<FeatureVisualViewModel>().ToArray());
        }

        public void SelectAllConnections()
        {
            m_selectionManager.SetSelection(VisualViewModels.OfType<ConnectionVisualViewModel>().ToArray());
        }

        #endregion
    }
}
