/*
 * Turns events from a workspace view into view model state for a feature group diagram. WPF
 * loading, scrolling, keyboard, mouse and drag events arrive as commands, and hit test results
 * come back as arrays of visual view models. On the first ScrollViewer load it builds the
 * viewport, then runs post-layout work outside undo. That work takes the connection view models
 * gathered while the view models were first built and either aligns their endpoints or queues them
 * for rerouting. The panel's load state decides whether queued actions run now or wait. Discarding
 * drops the subscriptions, the child view models and the tool handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Cinch;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Connections.Utilities;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.ToolHandlers;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// Represents a <see cref="WorkspaceViewModelBase"/> that hosts a view that allows users to
    /// design, edit or monitor a MI system of <see cref="Feature"/> instances.
    /// </summary>
    public partial class FeatureGroupContentViewModel : WorkspaceViewModelBase, IWeakEventListener, IZoomable, IToolServiceProvider, IScrollViewer, INotifyPropertyChanged, IConnectorConnectionService, IConnectorService, IConnectionService, IFeatureService, ILimitableService, IInterruptibleService, IVisualOrderService, IPrintable, IAutoLayout, IItemSelector
    {
        #region Construction
        /// <remarks>
        /// CreateToolActionHandlers must be called after the calls to CreateSelectionManager and SubscribeToCache.
        /// </remarks>
        private void CreateToolActionHandlers(IMostRecentMessageCache cache)
        {
            // Every handler gets m_selectionManager when it is built, so the selection manager
            // must exist before this runs or a null is handed to all seven handlers. The list
            // order is the order the handlers are stored in.
            m_toolActionHandlers = new List<ToolActionHandler>();
            m_toolActionHandlers.Add(new PointerToolActionHandler(this, m_selectionManager, UndoableActionAdder, Mediator, FeatureTransferer, MessageBoxHelper, BreakpointEditor));
            m_toolActionHandlers.Add(new MultiSelectPointerToolActionHandler(this, m_selectionManager, UndoableActionAdder, Mediator));
            m_toolActionHandlers.Add(new PanToolActionHandler(this, m_selectionManager, UndoableActionAdder, this, Mediator));
            m_toolActionHandlers.Add(new FeatureTrayToolActionHandler(this, m_selectionManager, UndoableActionAdder, cache, Mediator));
            m_toolActionHandlers.Add(new ConnectionToolActionHandler(this, m_selectionManager, UndoableActionAdder, Mediator));
            // The zoom handler is kept in a local because the same instance serves two roles: it
            // sits in the handler list and it is the IZoomable implementation.
            var zoomHandler = new ZoomToolActionHandler(this, m_selectionManager, UndoableActionAdder, this, ZoomService, Mediator);
            m_toolActionHandlers.Add(zoomHandler);
            m_toolActionHandlers.Add(new ConnectorDataTypeSamplerToolActionHandler(this, m_selectionManager, UndoableActionAdder, Mediator));

            // IZoomable calls on this view model go through this field, so they reach the same
            // zoom handler that is in the tool list.
            m_iZoomableImplementation = zoomHandler;
        }
        #endregion

        #region Public Properties
        public ICollection<VisualViewModel> VisualViewModels
        {
            // Returns the live collection, not a copy. Adding to it is how new visuals such as
            // connection view models are shown.
            get { return m_visualViewModels; }
        }
        #endregion

        #region Private/Internal Properties

        /// <summary>
        /// Most of the service properties below read from Container on each access, so Container
        /// must be set before any of them is used. FilterEditor and ViewModelCache are the
        /// exceptions; they are stored on this object.
        /// </summary>
        internal IServiceContainer Container { get; private set; }

        internal ITypeSelector TypeSelector
        {
            get { return Container.TypeSelector; }
        }

        internal IZoomService ZoomService
        {
            get { return Container.ZoomService; }
        }

        internal IUndoableActionAdder UndoableActionAdder
        {
            // Undo for this view model goes through the project-level adder, so undoable actions
            // recorded here share that adder's history.
            get { return Container.ProjectUndoableActionAdder; }
        }

        internal IWorkspaceResolver Resolver
        {
            get { return Container.WorkspaceResolver; }
        }

        internal IMostRecentMessageCache MessageCache
        {
            get { return Container.MessageCache; }
        }

        internal IFeatureClipboard FeatureClipboard
        {
            get { return Container.FeatureClipboard; }
        }

        internal ILayoutHelper LayoutHelper
        {
            get { return Container.LayoutHelper; }
        }
        
        internal IPasswordPromptNegationManager PromptNegationManager
        {
            get { return Container.PromptNegationManager; }
        }

        internal IFilterEditor FilterEditor { get; private set; }

        internal IMessageBoxHelper MessageBoxHelper
        {
            get { return Container.MessageBoxHelper; }
        }

        internal IViewModelCache ViewModelCache { get; private set; }

        internal IBatchManager BatchManager
        {
            get { return Container.BatchManager; }
        }

        internal IFeatureTransferer FeatureTransferer
        {
            get { return Container.FeatureTransferer; }
        }

        internal IFeatureReplacer FeatureReplacer
        {
            get { return Container.FeatureReplacer; }
        }

        internal IBaseSettingsStore SettingsStore
        {
            get { return Container.SettingsStore; }
        }

        internal IVisualLocationHelper LocationHelper
        {
            get { return Container.LocationHelper; }
        }

        internal IBreakpointEditor BreakpointEditor
        {
            get { return Container.BreakpointEditor; }
        }
        #endregion

        #region Private/Internal Properties

        internal IFeatureGroup FeatureGroup { get; private set; }

        internal IConfigurableFeatureGroup ConfigurableFeatureGroup
        {
            // Null whenever FeatureGroup is not an IConfigurableFeatureGroup, and also after
            // discard, when FeatureGroup itself is null.
            get { return FeatureGroup as IConfigurableFeatureGroup; }
        }
        #endregion

        #region Private Methods

        private void SelectionManager_SelectionChanged(object sender, EventArgs e)
        {
            // The property grid is refreshed first so it shows the new selection. The mediator
            // message then asks for a batch refresh of the connection manager, with a null
            // payload.
            UpdatePropertyGrid();

            Mediator.NotifyColleagues<object>("BatchRefreshConnectionManager", null);
        }
        #endregion

        #region Public Methods

        public override object[] GetSelectedObjects()
        {
            // Maps each selected visual view model to its underlying model object, in selection
            // order.
            object[] selectedObjects = m_selectionManager.SelectedItems.Select(vm => vm.Model).ToArray();
            // With nothing selected, the feature group itself is reported. The array therefore
            // holds one element in that case, never zero.
            if(selectedObjects.Length == 0)
            {
                selectedObjects = new object[]{this.FeatureGroup};
            }
            return selectedObjects;
        }
        #endregion

        #region Overridden methods
        protected override IUndoRedo GetActiveUndoRedoService()
        {
            // The undo/redo service for this workspace is the one owned by the project undoable
            // action adder.
            return UndoableActionAdder.UndoRedo;
        }
#endregion

#region Feature Group
        private void Subscribe(IFeatureGroup group)
        {
            // All three feature and group events go to the same m_featureGroupSubscriber.
            group.Subscribe(FeatureEvent.FeatureUpdated, m_featureGroupSubscriber);
            group.Subscribe(FeatureGroupEvent.FeatureAdded, m_featureGroupSubscriber);
            group.Subscribe(FeatureGroupEvent.FeatureRemoved, m_featureGroupSubscriber);

            // Connector add and remove events exist only on configurable groups. For a plain group
            // this part is skipped, and Unsubscribe skips the matching part the same way.
            var configurableGroup = group as IConfigurableFeatureGroup;
            if (configurableGroup != null)
            {
                configurableGroup.Subscribe(ConfigurableGroupEvent.ConnectorAdded, m_configurableGroupSubscriber);
                configurableGroup.Subscribe(ConfigurableGroupEvent.ConnectorRemoved, m_configurableGroupSubscriber);
            }
        }

        /// <summary>
        /// Mirrors Subscribe event for event. Each Subscribe call needs a matching call here on the
        /// same group instance so the subscribers are detached.
        /// </summary>
        private void Unsubscribe(IFeatureGroup group)
        {
            group.Unsubscribe(FeatureEvent.FeatureUpdated, m_featureGroupSubscriber);
            group.Unsubscribe(FeatureGroupEvent.FeatureAdded, m_featureGroupSubscriber);
            group.Unsubscribe(FeatureGroupEvent.FeatureRemoved, m_featureGroupSubscriber);

            var configurableGroup = group as IConfigurableFeatureGroup;
            if (configurableGroup != null)
            {
                configurableGroup.Unsubscribe(ConfigurableGroupEvent.ConnectorAdded, m_configurableGroupSubscriber);
                configurableGroup.Unsubscribe(ConfigurableGroupEvent.ConnectorRemoved, m_configurableGroupSubscriber);
            }
        }

#region Undo Redo
        private void UndoRedoStarted(object param)
        {
            // The parameter is ignored. The flag stays true until UndoRedoEnded is called, so
            // other code can tell changes made by undo or redo from user edits.
            m_undoRedoInProgress = true;
        }

        private void UndoRedoEnded(object param)
        {
            m_undoRedoInProgress = false;
        }
#endregion
#endregion


#region Commands, Properties and Methods
        private void SetCommands()
        {
            // The SimpleCommand<object, EventToCommandArgs> commands receive the raw sender and
            // event args from the view. PanelUnloadedCommand is a RelayCommand that takes a plain
            // parameter.
            ScrollViewerLoadedCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteScrollViewerLoadedCommand);
            PanelLoadedCommand = new SimpleCommand<object, EventToCommandArgs>(ExecutePanelLoadedCommand);
            PanelUnloadedCommand = new RelayCommand(ExecutePanelUnloadedCommand);
            ScrollChangedCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteScrollChangedCommand);
            HandlePreviewKeyDownEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandlePreviewKeyDownEventCommand);
            HandlePreviewKeyUpEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandlePreviewKeyUpEventCommand);
            HandlePreviewMouseWheelEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandlePreviewMouseWheelEventCommand);
            HandleGotMouseCaptureEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandleGotMouseCaptureEventCommand);
            HandleLostMouseCaptureEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandleLostMouseCaptureEventCommand);
            HandlePreviewMouseLeftButtonDownEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandlePreviewMouseLeftButtonDownEventCommand);
            HandlePreviewMouseRightButtonDownEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandlePreviewMouseRightButtonDownEventCommand);
            HandlePreviewMouseMoveEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandlePreviewMouseMoveEventCommand);
            HandlePreviewMouseLeftButtonUpEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandlePreviewMouseLeftButtonUpEventCommand);
            HandlePreviewMouseRightButtonUpEventCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteHandlePreviewMouseRightButtonUpEventCommand);
            // The three Get*HitTestResult commands and AnimatePanAndZoomCommand are created here
            // with empty bodies. TopLevelViewModel, ViewModelsAtClickPoint and
            // ViewModelsInSelectionRectangle are set only by the matching Receive* commands.
            GetPointTopLevelHitTestResultCommand = new SimpleCommand<object, RoutedEventArgs>((e) => { });
            GetPointFullHitTestResultCommand = new SimpleCommand<object, MouseEventArgs>((e) => { });
            ReceivePointTopLevelHitTestResultCommand = new SimpleCommand<object, object[]>(ExecuteReceivePointTopLevelHitTestResultCommand);
            ReceivePointFullHitTestResultCommand = new SimpleCommand<object, object[]>(ExecuteReceivePointFullHitTestResultCommand);
            GetSelectionRectangleHitTestResultCommand = new SimpleCommand<object, Rect?>((e) => {});
            ReceiveSelectionRectangleHitTestResultCommand = new SimpleCommand<object, object[]>(ExecuteReceiveSelectionRectangleHitTestResultCommand);
            DragOverCommand = new SimpleCommand<object, EventToCommandArgs>(DragOverCommandExecuted);
            DropCommand = new SimpleCommand<object, EventToCommandArgs>(DropCommandExecuted);
            AnimatePanAndZoomCommand = new SimpleCommand<object, Reference.PanAndZoomInfo>((i) => { });
        }
#endregion

#region Activity
        public override bool IsActiveDocument
        {
            get
            {
                return base.IsActiveDocument;
            }
            set
            {
                // The old value is read through base before assignment. Comparing with base
                // afterwards means mediator messages go out only when the stored value actually
                // changed, not on every set.
                bool oldValue = base.IsActiveDocument;
                base.IsActiveDocument = value;
                if (base.IsActiveDocument != oldValue)
                {
                    // Every key in s_activeDocumentKeys gets this instance when it becomes active
                    // and null when it stops being active.
                    foreach (var key in s_activeDocumentKeys)
                    {
                        Mediator.NotifyColleagues(key, value ? this : null);
                    }
                }
            }
        }
#endregion

#region Undoable State
        public void PerformActionWithoutUndo(Action action)
        {
            // The action runs inside the adder's transaction callback with an empty description
            // and true as the flag. The callback returns false after the action completes, and
            // that is what the adder receives as its result.
            UndoableActionAdder.PerformOperationWithinUndoableTransaction(string.Empty, true, () =>
                                                                                                  {
                                                                                                      action();

                                                                                                      return false;
                                                                                                  });
        }
#endregion

#region Load/scrolling
        public ICommand ScrollViewerLoadedCommand { get; private set; }
        /// <summary>
        /// The viewport rectangle is taken from the ScrollViewer's current offsets and viewport
        /// size. If the sender is not a ScrollViewer, ViewportBounds is left as it is, but the
        /// post-initialisation tasks still run.
        /// </summary>
        private void ExecuteScrollViewerLoadedCommand(EventToCommandArgs args)
        {
            // Only do one lot of initialisation. It's possible for the workspace
            // element this view model is the DataContext to be reloaded.
            if (!m_initialised)
            {
                // The flag is set before any work, so a reload that happens during initialisation,
                // or any later reload, skips the whole block.
                m_initialised = true;
                // Initialise the viewport
                var scrollViewer = args.Sender as ScrollViewer;
                if (scrollViewer != null)
                {
                    ViewportBounds = new Rect(scrollViewer.HorizontalOffset, scrollViewer.VerticalOffset, scrollViewer.ViewportWidth, scrollViewer.ViewportHeight);
                }

                // Perform the rest of the initialisation (post layout).
                PerformActionWithoutUndo(PerformPostInitialisationTasks);
            }
        }

        public ICommand PanelLoadedCommand { get; private set; }
        /// <remarks>
        /// This event occurs after this view model and the panel view model get hooked up. 
        /// It allows the panel to be created and its tag set to this view model.
        /// Because due to ScrollViewer.CanContentScroll being False, we get an initial
        /// ScrolledChangedEventArgs - which we ignore.
        /// I chose to handle this event here rather than on loaded because it meshes with the timing 
        /// of the ScrollViewer.Loaded event which is the second event generated when the control is loaded.
        /// </remarks>
        private void ExecutePanelLoadedCommand(EventToCommandArgs args)
        {
            // The sender, the panel, is published as ScrollViewerContent before the loaded flag is
            // set and queued actions run. Those actions can therefore rely on the content being
            // available.
            ScrollViewerContent = args.Sender;
            // The flag must be true before draining. While the queue is being drained, any action
            // that calls InvokeWhenPanelIsLoaded runs immediately instead of being queued again.
            m_panelLoaded = true;

            InvokePendingPanelLoadActions();
        }

        public ICommand PanelUnloadedCommand { get; private set; }
        private void ExecutePanelUnloadedCommand(object param)
        {
            // After an unload, InvokeWhenPanelIsLoaded queues actions again until the next
            // PanelLoadedCommand.
            m_panelLoaded = false;
        }

        /// <summary>
        /// Calls the specified action now if the panel has just been loaded, otherwise queues it.
        /// </summary>
        /// <param name="action"></param>
        protected void InvokeWhenPanelIsLoaded(Action action)
        {
            // Depends only on the current load state. An action submitted while the panel is
            // unloaded waits until the next load, however long that takes.
            if (m_panelLoaded)
            {
                action();
            }
            else
            {
                var actions = GetPendingActionsQueue();
                actions.Enqueue(action);
            }
        }

        private Queue<Action> GetPendingActionsQueue()
        {
            // The queue is created lazily, so m_pendingActions stays null until something actually
            // has to wait.
            if (m_pendingActions == null)
            {
                m_pendingActions = new Queue<Action>();
            }
            return m_pendingActions;
        }

        private void InvokePendingPanelLoadActions()
        {
            // Actions run first in, first out, in the order they were queued. The field is cleared
            // only after the loop, so if an action throws, the remaining actions stay in the
            // queue.
            Queue<Action> actions = m_pendingActions;
            if (actions != null)
            {
                while (actions.Count > 0)
                {
                    var action = actions.Dequeue();
                    action();
                }
                m_pendingActions = null;
            }
        }

        protected virtual void PerformPostInitialisationTasks()
        {
            // The order matters. RationaliseAllConnectionShapePoints consumes m_earlyConnections
            // and sets it to null, so this method relies on running once, which the m_initialised
            // guard in ExecuteScrollViewerLoadedCommand provides. Scroll offsets are coerced last,
            // after connection geometry may have changed.
            ClearLastMouseUpPosition();
            RationaliseAllConnectionShapePoints();
            CoerceScrollOffsets();
        }
#endregion

#region View Model Factory
        protected virtual bool AddViewModelsForExistingComponents()
        {
            // A null feature array means the group has nothing to show yet. Nothing is added and
            // false is returned so the caller can tell.
            var features = FeatureGroup.GetFeatures();
            bool initalised = (features != null);
            if(initalised)
            {
                // Feature view models and inward-facing connector view models are added before
                // connection view models. The connections are then added after the visuals they
                // join.
                AddConnectableViewModels(features);
                AddInwardFacingConnectorViewModels(this.FeatureGroup as IConfigurableFeatureGroup);
                AddConnectionViewModels(features);
                // Features are subscribed only after their view models exist.
                m_featureGroupSubscriber.Subscribe(features);
            }

            return initalised;
        }

        /// <summary>
        /// Adds view models for the specified set of <see cref="IFeature"/>
        /// instances. This is called when setting up the view
        /// from the data context.
        /// </summary>
        protected virtual void AddConnectableViewModels(IFeature[] features)
        {
            foreach(var feature in features)
            {
                // No coincidence check is made for each feature, so features whose positions
                // coincide are added as they are.
                AddFeatureVisualViewModelWithoutCoincidenceCheck(feature);
            }
        }

        /// <summary>
        /// Adds view models for the specified set of <see cref="IConfigurableFeatureGroup"/>
        /// instances.
        /// </summary>
        protected virtual void AddInwardFacingConnectorViewModels(IConfigurableFeatureGroup group)
        {
            // Plain groups have no inner sockets or plugs, so they add nothing here.
            if(group == null)
                return;

            // Inner sockets are added first, then inner plugs, so connector view models appear in
            // that order.
            foreach(var c in group.InnerSockets.Cast<IConnector>().Concat(group.InnerPlugs))
            {
                AddInwardFacingConnectorVisualViewModelWithoutCoincidenceCheck(c);
            }
        }

        private void AddConnectionViewModels(IFeature[] features)
        {
            //accumulate duplicate models
            var hs = new HashSet<Connection>();
            // A connection between two features is returned by both features' GetConnections. The
            // HashSet keeps one entry per connection, judged by Connection equality, so each
            // connection gets a single view model.
            AddConnections(hs, features);

            foreach(var connection in hs)
            {
                CreateNonValidatedConnectionViewModel(connection);
            }
        }

        /// <summary>
        /// Accumulates all the collections into a HashSet so we don't get any duplicate passed through.
        /// </summary>
        protected virtual void AddConnections(HashSet<Connection> hs, IFeature[] features)
        {
            //accumulate duplicate models
            foreach(var f in features)
            {
                // Features are visited in array order, and Add on a HashSet ignores an entry it
                // already holds.
                foreach(var c in f.GetConnections())
                {
                    hs.Add(c);
                }
            }
            // Connections attached to the group's own inner connectors are merged into the same
            // set. This covers links between the group boundary and inner features.
            AddConnections(hs, this.FeatureGroup as IConfigurableFeatureGroup);
        }

        private void AddConnections(HashSet<Connection> hs, IConfigurableFeatureGroup group)
        {
            if(group == null)
                return;

            // Inner plugs are followed by inner sockets. SelectMany flattens every connector's
            // connections into one sequence before they are added to the set.
            foreach(var c in group.InnerPlugs.Cast<IConnector>().Concat(group.InnerSockets).SelectMany(c => c.GetConnections()))
            {
                hs.Add(c);
            }
        }

        /// <summary>
        /// This differs to CreateConnectionViewModel because we can't check on IPoints yet.
        /// there's nothing to check it with until the layout is complete.
        /// </summary>
        /// <param name="connection"></param>
        protected void CreateNonValidatedConnectionViewModel(Connection connection)
        {
            // SetProperties reports whether the resolver could place the connection. The result
            // decides the ZOrder handling now and the path RationaliseAllConnectionShapePoints
            // takes later.
            var vm = new ConnectionVisualViewModel(connection, UndoableActionAdder, Mediator);
            bool created = vm.SetProperties(this.Resolver);
            if(!created)
            {
                // An unresolved connection gets a z-order now so it can be displayed.
                // RationaliseAllConnectionShapePoints recomputes it before rerouting.
                vm.ZOrder = GetAddedVisualZOrder(vm);
            }

            // Every connection made here is recorded, resolved or not, so post-layout processing
            // can revisit it. This needs m_earlyConnections to be non-null, which holds only until
            // RationaliseAllConnectionShapePoints runs.
            m_earlyConnections.Add(new ConnectionResolverResult(){ Connection=connection, ViewModel=vm, WorkspaceResolved=created});

            // The connection starts at the current zoom so it matches the other visuals right
            // away.
            vm.ZoomFactor = ZoomFactor;

            VisualViewModels.Add(vm);
        }

        private void RationaliseAllConnectionShapePoints()
        {
            // The reroute list is reset first, so only connections from this pass are rerouted
            // below.
            InitialiseReroutedConnectionList();

            ConnectionVisualViewModel vm;
            foreach(var c in m_earlyConnections)
            {
                vm = c.ViewModel;

                // A resolved connection keeps its stored shape and only has its endpoints snapped
                // to the current binding points. An unresolved one gets a fresh z-order and is
                // queued for rerouting.
                if(c.WorkspaceResolved)
                {
                    // One connection is passed in, so First() takes its single info entry.
                    var info = ExtractConnectionInfos(new Connection[] { c.Connection }).First();
                    EnsureConnectionEndpointsAlignWithBindingPoints(vm, info);
                }
                else
                {
                    vm.ZOrder = GetAddedVisualZOrder(vm);
                    m_connectionsToReroute.Add(vm);
                }
            }

            // Rerouting runs once after the loop for all queued connections, not once per
            // connection. Clearing the list afterwards means later connections must go through
            // another path.
            RerouteConnections();
            m_earlyConnections = null;
        }
#endregion

#region Scroll offset manipulation
        /// <summary>
        /// Coerces the scroll offsets to ensure they are valid.
        /// </summary>
        private void CoerceScrollOffsets()
        {
            // Each offset is read and written back through its own property, so the setter's
            // handling is applied to the current value. The temporary variable is reused for the
            // horizontal offset.
            double tmpVerticalOffset = this.VerticalOffset;
            this.VerticalOffset = tmpVerticalOffset;
            tmpVerticalOffset = this.HorizontalOffset;
            this.HorizontalOffset = tmpVerticalOffset;
        }
#endregion

#region Scrolling
        public object ScrollViewerContent
        {
            get
            {
                return m_scrollViewerContent;
            }
            private set
            {
                // Change notification is raised on every assignment, even when the same value is
                // set again.
                m_scrollViewerContent = value;
                OnPropertyChanged(() => this.ScrollViewerContent);
            }
        }

        public ICommand ScrollChangedCommand { get; private set; }
        private void ExecuteScrollChangedCommand(EventToCommandArgs args)
        {
            // The method expects ScrollChangedEventArgs. Both new offsets are read up front
            // because the checks and assignments below all use them.
            var scrollChangedEventArgs = args.EventArgs as ScrollChangedEventArgs;
            double newHorizontalOffset = scrollChangedEventArgs.HorizontalOffset;
            double newVerticalOffset = scrollChangedEventArgs.VerticalOffset;
            // Any movement or viewport resize rebuilds ViewportBounds. For example, a viewport
            // whose width grows from 800 to 900 with zero offset changes still gets new bounds
            // with the same offsets.
            if (scrollChangedEventArgs.HorizontalChange != 0
                || scrollChangedEventArgs.VerticalChange != 0
                || scrollChangedEventArgs.ViewportWidthChange != 0
                || scrollChangedEventArgs.ViewportHeightChange != 0)
            {
                // An infinite viewport width or height is skipped, so ViewportBounds keeps its
                // previous rectangle.
                if (!double.IsInfinity(scrollChangedEventArgs.ViewportWidth) && !double.IsInfinity(scrollChangedEventArgs.ViewportHeight))
                {
                    this.ViewportBounds = new Rect(newHorizontalOffset, newVerticalOffset, scrollChangedEventArgs.ViewportWidth, scrollChangedEventArgs.ViewportHeight);
                }
            }

            // It's possible for this event to be raised twice with a change in horizontal offset
            // due to the scrollbar being enabled or disabled. Do do a check with the current
            // offset here to prevent any relopacement of the diagram.
            if (scrollChangedEventArgs.HorizontalChange != 0)
            {
                this.HorizontalOffset = newHorizontalOffset;
            }

            // Use the same handling as the horizontal here.
            if (scrollChangedEventArgs.VerticalChange != 0)
            {
                this.VerticalOffset = newVerticalOffset;
            }
        }
#endregion

#region Active Tool Handling
        private void SetActiveTool(ITool tool)
        {
            this.ActiveTool = tool;
            // The context menu source is cleared on every call, even when the tool is unchanged
            // and the ActiveTool setter does nothing.
            this.ContextMenuSource = null;
        }

        public ITool ActiveTool
        {
            get
            {
                return m_activeTool;
            }
            private set
            {
                // The cursor is refreshed only on a real change of tool. Setting the same tool
                // again does not reset the cursor.
                if(m_activeTool != value)
                {
                    m_activeTool = value;
                    UpdateCursorName(null);
                }
            }
        }
#endregion

#region Related to the display name

        #region Cursor
        public string CursorName
        {
            get
            {
                return m_cursorName;
            }
            private set
            {
                // The ScrollViewer cursor follows only while the mouse is captured, and only when
                // SetProperty reports that the value changed. Otherwise it keeps its previous
                // name.
                if(SetProperty(ref m_cursorName, value, () => this.CursorName) && m_mouseCaptured)
                {
                    this.ScrollViewerCursorName = value;
                }
            }
        }

        public string ScrollViewerCursorName
        {
            get
            {
                return m_scrollViewerCursorName;
            }
            private set
            {
                SetProperty(ref m_scrollViewerCursorName, value, () => this.ScrollViewerCursorName);
            }
        }
        #endregion
#endregion

#region Hit Testing

#region Point Hit Testing
        public ICommand GetPointTopLevelHitTestResultCommand { get; private set; }

        public ICommand ReceivePointTopLevelHitTestResultCommand { get; set; }
        private void ExecuteReceivePointTopLevelHitTestResultCommand(object[] viewModels)
        {
            // Only the first result counts. An empty array, or a first item that is not a
            // FrameworkVisualViewModel, leaves TopLevelViewModel null because the conversion uses
            // 'as'.
            this.TopLevelViewModel = viewModels.FirstOrDefault() as FrameworkVisualViewModel;
        }

        public FrameworkVisualViewModel TopLevelViewModel { get; private set; }

        public ICommand GetPointFullHitTestResultCommand { get; private set; }

        public ICommand ReceivePointFullHitTestResultCommand { get; set; }
        private void ExecuteReceivePointFullHitTestResultCommand(object[] viewModels)
        {
            // Unlike the top-level receiver, Cast throws InvalidCastException if any item is not a
            // FrameworkVisualViewModel. The previous array is kept in that case.
            ViewModelsAtClickPoint = viewModels.Cast<FrameworkVisualViewModel>().ToArray();
        }

        public FrameworkVisualViewModel[] ViewModelsAtClickPoint
        {
            get
            {
                // Until the first result arrives the getter returns a new empty array, so callers
                // never get null. Each call before that returns a fresh instance.
                return m_viewModelsAtClickPoint ?? new FrameworkVisualViewModel[0];
            }
            private set
            {
                m_viewModelsAtClickPoint = value;
            }
        }
#endregion

#region Rectangle Hit Testing
        public ICommand GetSelectionRectangleHitTestResultCommand { get; set; }

        public ICommand ReceiveSelectionRectangleHitTestResultCommand { get; set; }
        private void ExecuteReceiveSelectionRectangleHitTestResultCommand(object[] viewModels)
        {
            // As with the point results, every item must be a FrameworkVisualViewModel or Cast
            // throws and the previous array is kept.
            ViewModelsInSelectionRectangle = viewModels.Cast<FrameworkVisualViewModel>().ToArray();
        }

        public FrameworkVisualViewModel[] ViewModelsInSelectionRectangle
        {
            get
            {
                // Returns an empty array instead of null until a rectangle hit test result has
                // been received.
                return m_viewModelsInSelectionRectangle ?? new FrameworkVisualViewModel[0];
            }
            private set
            {
                m_viewModelsInSelectionRectangle = value;
            }
        }
        /// <summary>
        /// Determines whether the specified <see cref="EventInfoBase"/> is meant to be
        /// handled by this object by checking its Target property.
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        protected bool EventInfoRelatesToMe(EventInfoBase info)
        {
            // Compares the info's Target with this instance. Events aimed at another workspace are
            // therefore reported as unrelated even when they carry the same kind of data.
            return info.Target == this;
        }
#endregion

#region Coordinate Conversion Helper
        /// <summary>
        /// For the specified point on the panel, converts to a point relative
        /// to the <see cref="ScrollViewer"/>.
        /// </summary>
        /// <param name="panelPoint">The point on the panel.</param>
        /// <returns></returns>
        protected Point ConvertToScrollViewerPoint(Point panelPoint)
        {
            // The panel point is scaled by the zoom factor, then the viewport origin is
            // subtracted. For example, with zoom 2, panel point (100, 50) and ViewportBounds at
            // left 30, top 20, the result is (170, 80).
            double scale = this.ZoomFactor;
            double x = (panelPoint.X * scale) - ViewportBounds.Left;
            double y = (panelPoint.Y * scale) - ViewportBounds.Top;
            return new Point(x, y);
        }
#endregion

#endregion

#region IDiscardable 
        protected override void OnDiscarding()
        {
            base.OnDiscarding();

            // Unsubscribe runs before FeatureGroup is set to null at the end, because it needs the
            // group instance to detach from.
            Unsubscribe(FeatureGroup);

            BatchManager.Unsubscribe(BatchManager_InBatchChanged);

            SettingsStore.ValueChanged -= BaseSettingsStore_ValueChanged;

            // Visuals that implement IDiscardable are discarded, and then the SizeChanged handlers
            // on framework visuals are removed. The collection itself is not cleared.
            foreach(var vm in this.VisualViewModels.OfType<IDiscardable>())
            {
                vm.Discard();
            }

            foreach(var x in this.VisualViewModels.OfType<FrameworkVisualViewModel>())
            {
                x.SizeChanged -= FrameworkVisualViewModel_SizeChanged;
            }

            // Every tool action handler built in CreateToolActionHandlers is discarded here, so
            // none of them keeps working against this view model.
            foreach(var it in m_toolActionHandlers)
            {
                it.Discard();
            }

            FeatureGroup = null;
        }
#endregion IDiscardable

#region IConnectionService
        /// <summary>
        /// Finds the topmost visual view model at the specified point.
        /// </summary>
        public FrameworkVisualViewModel GetTopLevelViewModel(MouseEventArgs args)
        {
            // Runs the top-level hit test command with the mouse args and then returns
            // TopLevelViewModel. That property changes only through
            // ReceivePointTopLevelHitTestResultCommand, so the result is whatever it holds after
            // the call.
            GetPointTopLevelHitTestResultCommand.Execute(args);
            return TopLevelViewModel;
        }

        public FrameworkVisualViewModel GetTopLevelViewModel(DragEventArgs args)
        {
            // Same sequence as the mouse overload, for drag-and-drop events. The same args type is
            // passed to the shared hit test command.
            GetPointTopLevelHitTestResultCommand.Execute(args);
            return TopLevelViewModel;
        }
#endregion
    }
}
