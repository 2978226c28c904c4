/*
 * Shows, for one target connector, which connectors are connected to it and which could be
 * connected, and offers commands to connect, disconnect and reorder those connections. A refresh
 * takes the active connector service, received through the mediator or read from the message
 * cache. On a BackgroundWorker it gathers the connected and candidate connectors and reuses
 * existing view models whose subject matches. On completion it swaps both collections in one
 * batch, moves the event subscriptions to the new target and discards view models no longer shown.
 * Commands wrap their changes in an undoable transaction and a batch, then schedule a refresh
 * after the batch. Only the result of the most recently started worker is applied; a stale
 * result's newly created view models are discarded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Data;
using System.Windows.Controls;
using Cinch;
using DALLETRA.Common;
using DALLETRA.Configuration;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Connections.Utilities;
using DALLETRA.Events;
using DALLETRA.MathExpressions;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.UndoableActions;
using DALLETRA.ViewModel.Reference;
using MEFedMVVM.ViewModelLocator;
using System.Windows.Threading;

namespace DALLETRA.ViewModel
{
    /// <summary>
    /// ConnectionManagerViewModel is responsible for the GUI used to cycle
    /// the connections of a connector. 
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportViewModel("DALLETRA.ViewModel.ConnectionManagerViewModel")]
    internal sealed class ConnectionManagerViewModel : ActionableItemsViewModel,
        IKeyedEventSubscriber<ConnectorEvent>,
        IKeyedEventSubscriber<FeatureEvent>
    {
        /// <summary>
        /// View models of connectors currently connected to the target. UpdateState clears and
        /// refills it between StartBatch and EndBatch.
        /// </summary>
        private BatchingSynchronisedObservableCollection<ConnectorViewModel> m_connected = 
            new BatchingSynchronisedObservableCollection<ConnectorViewModel>();
        /// <summary>
        /// View models of candidate connectors that could be connected to the target. UpdateState
        /// refills it together with m_connected.
        /// </summary>
        private BatchingSynchronisedObservableCollection<ConnectorViewModel> m_available = 
            new BatchingSynchronisedObservableCollection<ConnectorViewModel>();

        /// <summary>
        /// Supplies the last "SetActiveConnectorService" and "ProjectRunning" messages, so a new
        /// instance can act on state announced before it was created.
        /// </summary>
        private IMostRecentMessageCache m_cache;
        private IUndoableActionAdder m_projectAdder;
        private IBatchManager m_batchManager;

        /// <summary>
        /// Kept as a field, unlike the available view source, because UpdateState swaps its sort
        /// between "Name" and "Sequence".
        /// </summary>
        private CollectionViewSource m_connectedViewSource;

        /// <summary>
        /// Guards m_activeWorker and IsUpdating between starting a worker and handling a worker's
        /// completion.
        /// </summary>
        private object m_lock = new object();
        private bool m_isUpdating;
        private bool m_canChangeConnectedSequence;

        private string m_connectedColumnHeader;
        private string m_availableColumnHeader;

        /// <summary>
        /// The worker whose result UpdateState will apply. A worker that finishes while another has
        /// replaced it here is treated as stale; it is reset to null once its result is applied.
        /// </summary>
        private BackgroundWorker m_activeWorker;
        /// <summary>
        /// Read at the start of each Refresh. When it is null, the refresh ends with both lists
        /// empty and no target.
        /// </summary>
        private IConnectorService m_activeService;

        /// <summary>
        /// Target whose connections are listed. It is changed only through SetTargetConector, which
        /// moves the event subscriptions from the old target to the new one.
        /// </summary>
        private IConnector m_targetConnector;
        /// <summary>
        /// Host captured when the target was subscribed, so unsubscribing reaches the same host
        /// even if the target's Host has changed since.
        /// </summary>
        private IFeature m_targetConnectorHost;

        /// <summary>
        /// The commands and both views are built before the cached service is applied, so the
        /// collections that a refresh fills are already behind the views.
        /// </summary>
        [ImportingConstructor]
        public ConnectionManagerViewModel(IMostRecentMessageCache cache,
                                          [Import("ProjectUndoableActionAdder", typeof(IUndoableActionAdder))] 
                                          IUndoableActionAdder projectAdder,
                                          IBatchManager batchManager, 
                                          IMediator mediator)
            : base(mediator)
        {
            ArgumentValidator.CheckForNullReference(cache, "cache");
            ArgumentValidator.CheckForNullReference(projectAdder, "projectAdder");
            ArgumentValidator.CheckForNullReference(batchManager, "batchManager");

            m_cache = cache;
            m_projectAdder = projectAdder;
            m_batchManager = batchManager;

            Title = TextResources.Title_ConnectionManager;

            SetCommands();
            CreateConnectedConnectorsView();
            CreateAvailableConnectorsView();

            IConnectorService service;

            // If a service was announced before this instance existed, it is applied now, which
            // schedules a refresh; otherwise only the headers are set for an empty target name.
            if (cache.GetMostRecentMessage<IConnectorService>("SetActiveConnectorService", out service))
            {
                SetActiveConnectorService(service);
            }
            else
            {
                SetColumnHeaders();
            }
        }

        /// <summary>
        /// "SetActiveConnectorService" stores the service and schedules a refresh, and
        /// "BatchRefreshConnectionManager" only schedules a refresh.
        /// </summary>
        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            base.AcquireMediatorMessageHandlerInfo(registrar);

            registrar.Add<object>("ShowConnectionManager", Show);
            registrar.Add<IConnectorService>("SetActiveConnectorService", SetActiveConnectorService);
            registrar.Add<object>("BatchRefreshConnectionManager", RefreshInBatch);
        }

        #region Commands

        private void SetCommands()
        {
            ConnectCommand = new RelayCommand(ExecuteConnectCommand, CanExecuteConnectCommand);
            DisconnectCommand = new RelayCommand(ExecuteDisconnectCommand, CanExecuteDisconnectCommand);
            AdvanceCommand = new RelayCommand(ExecuteAdvanceCommand, CanExecuteAdvanceCommand);
            DeferCommand = new RelayCommand(ExecuteDeferCommand, CanExecuteDeferCommand);
            SelectionChangedCommand = new SimpleCommand<object, EventToCommandArgs>(ExecuteSelectionChangedCommand);
        }

        private bool HasAtLeastOneSelectedItem(IEnumerable<ConnectorViewModel> viewModels)
        {
            return viewModels.Any(vm => vm.IsSelected);
        }

        /// <summary>
        /// Lazy query: IsSelected is read when the result is enumerated inside the command's
        /// function, not when this is called.
        /// </summary>
        private IEnumerable<ConnectorViewModel> GetSelectedItems(IEnumerable<ConnectorViewModel> viewModels)
        {
            return viewModels.Where(vm => vm.IsSelected);
        }

        #region Connect Command

        public System.Windows.Input.ICommand ConnectCommand { get; private set; }

        /// <summary>
        /// Enabled only when at least one candidate is selected and the cached "ProjectRunning"
        /// message is not true.
        /// </summary>
        private bool CanExecuteConnectCommand(object obj)
        {
            return HasAtLeastOneSelectedItem(m_available) && !ProjectIsRunning;
        }

        private void ExecuteConnectCommand(object obj)
        {
            ConnectSelectedAvailableConnectors(true);
        }

        /// <summary>
        /// The commands pass true. With false, the connections are made without an undoable
        /// transaction or batch, and Refresh is started directly.
        /// </summary>
        internal void ConnectSelectedAvailableConnectors(bool useServices)
        {
            // Returns false without connecting anything when there is no target; that value is
            // passed back from the transaction delegate.
            Func<bool> func = () =>
            {
                var target = m_targetConnector;

                if (target == null)
                {
                    return false;
                }

                foreach (var viewModel in GetSelectedItems(m_available))
                {
                    target.Connect(viewModel.Subject);
                }

                return true;
            };

            // The action name uses the target's combined name at the time of the call, for example
            // host "Pump" and connector "Out" give "Pump.Out".
            string targetName = GetCombinedName(m_targetConnector);
            string name = string.Format(TextResources.UndoableAction_ConnectToSelected, targetName);

            InvokeFunctionAndRefresh(useServices, name, func);
        }

        /// <summary>
        /// With services, func runs inside the batch manager, inside an undoable transaction named
        /// by name, and a refresh is then scheduled through the batch manager. Without services,
        /// func runs directly and Refresh follows at once.
        /// </summary>
        private void InvokeFunctionAndRefresh(bool useServices, string name, Func<bool> func)
        {
            if (useServices)
            {
                m_projectAdder.PerformOperationWithinUndoableTransaction(name, true, () =>
                {
                    bool result = false;
                    // Execute takes an action with no result, so func's result is captured in a
                    // local and returned to the transaction.
                    m_batchManager.Execute(() => result = func());
                    return result;
                });

                RefreshInBatch();
            }
            else
            {
                func();
                // Refresh only starts a background worker, so the lists change later, when that
                // worker completes.
                Refresh();
            }
        }

        #endregion

        #region Disconnect Command

        public System.Windows.Input.ICommand DisconnectCommand { get; private set; }

        private bool CanExecuteDisconnectCommand(object obj)
        {
            // Enabled only when at least one connected item is selected and the project is not
            // running.
            return HasAtLeastOneSelectedItem(m_connected) && !ProjectIsRunning;
        }

        private void ExecuteDisconnectCommand(object obj)
        {
            DisconnectSelectedConnectedConnectors(true);
        }

        /// <summary>
        /// Mirrors ConnectSelectedAvailableConnectors, calling Disconnect on the target for each
        /// selected connected view model.
        /// </summary>
        internal void DisconnectSelectedConnectedConnectors(bool useServices)
        {
            Func<bool> func = () =>
                {
                    var target = m_targetConnector;

                    if (target == null)
                    {
                        return false;
                    }

                    foreach (var viewModel in GetSelectedItems(m_connected))
                    {
                        target.Disconnect(viewModel.Subject);
                    }

                    return true;
                };

            string targetName = GetCombinedName(m_targetConnector);
            string name = string.Format(TextResources.UndoableAction_DisconnectFromSelected, targetName);

            InvokeFunctionAndRefresh(useServices, name, func);
        }
        #endregion

        #region Advance Command

        public System.Windows.Input.ICommand AdvanceCommand { get; private set; }

        /// <summary>
        /// Advancing needs a socket target, a project that is not running, an unselected first item
        /// and at least one selected item. The first item is excluded because it has no earlier
        /// slot to move to.
        /// </summary>
        private bool CanExecuteAdvanceCommand(object obj)
        {
            if (!CanChangeConnectedSequence || ProjectIsRunning)
            {
                return false;
            }

            var viewModels = ConnectedConnectors.Cast<ConnectorViewModel>();

            var first = viewModels.FirstOrDefault();

            if (first == null || first.IsSelected)
            {
                return false;
            }

            return viewModels.FirstOrDefault(vm => vm.IsSelected) != null;
        }

        private void ExecuteAdvanceCommand(object obj)
        {
            AdvanceSelectedConnections(true);
        }

        /// <summary>
        /// Moves each selected connection one position earlier, from index i to i - 1.
        /// </summary>
        internal void AdvanceSelectedConnections(bool useServices)
        {
            string targetName = GetCombinedName(m_targetConnector);
            string name = string.Format(TextResources.UndoableAction_AdvanceConnections, targetName);

            Move(name, i => i - 1, useServices, false);
        }

        #endregion

        #region Defer Command

        public System.Windows.Input.ICommand DeferCommand { get; private set; }

        /// <summary>
        /// Mirrors CanExecuteAdvanceCommand, with the last item excluded because it has no later
        /// slot to move to.
        /// </summary>
        private bool CanExecuteDeferCommand(object obj)
        {
            if (!CanChangeConnectedSequence || ProjectIsRunning)
            {
                return false;
            }

            var viewModels = ConnectedConnectors.Cast<ConnectorViewModel>();

            var last = viewModels.LastOrDefault();

            if (last == null || last.IsSelected)
            {
                return false;
            }

            return viewModels.FirstOrDefault(vm => vm.IsSelected) != null;
        }

        private void ExecuteDeferCommand(object obj)
        {
            DeferSelectedConnections(true);
        }

        /// <summary>
        /// Moves each selected connection one position later, from index i to i + 1.
        /// </summary>
        internal void DeferSelectedConnections(bool useServices)
        {
            string targetName = GetCombinedName(m_targetConnector);
            string name = string.Format(TextResources.UndoableAction_DeferConnections, targetName);

            Move(name, i => i + 1, useServices, true);
        }

        /// <summary>
        /// Indices are positions in the connected view, which UpdateState sorts by Sequence
        /// whenever the target is a socket. They are taken once, before any move. For example, with
        /// A,B,C and B,C selected, advancing in ascending order moves 1 to 0 (B,A,C) and then 2 to
        /// 1 (B,C,A). Descending order would move C first, and the second step would then move C
        /// rather than B. For that reason down moves run from the highest index.
        /// </summary>
        private void Move(string name, Func<int, int> indexAdjustment, bool useServices, bool down)
        {
            Func<bool> func = () =>
                {
                    // Only a socket can reorder its plugs; any other target returns false and
                    // nothing moves.
                    var target = m_targetConnector as ISocket;

                    if (target == null)
                    {
                        return false;
                    }

                    var ordered = ConnectedConnectors.Cast<ConnectorViewModel>().Select((c, i) => new { ViewModel = c, Index = i });
                    ordered = down ? ordered.OrderByDescending(c => c.Index) : ordered.OrderBy(c => c.Index);

                    foreach (var pair in ordered)
                    {
                        var viewModel = pair.ViewModel;

                        if (viewModel.IsSelected)
                        {
                            int oldIndex = pair.Index;
                            int newIndex = indexAdjustment(oldIndex);

                            target.MovePlug(oldIndex, newIndex);
                            // Each single step is recorded as its own undoable action, holding its
                            // old and new index.
                            m_projectAdder.TryAddUndoableAction<ChangeConnectionNumberUndoableAction>(target, oldIndex, newIndex, Mediator);
                        }
                    }

                    return true;
                };

            InvokeFunctionAndRefresh(useServices, name, func);
        }
        #endregion

        #region Selection Changed Command

        public System.Windows.Input.ICommand SelectionChangedCommand { get; private set; }

        /// <summary>
        /// The cast requires the event's arguments to be SelectionChangedEventArgs. Items leaving
        /// the selection are unhighlighted before the new ones are highlighted.
        /// </summary>
        private void ExecuteSelectionChangedCommand(EventToCommandArgs args)
        {
            var selectionChangedArgs = (SelectionChangedEventArgs)args.EventArgs;

            Highlight(selectionChangedArgs.RemovedItems, false);
            Highlight(selectionChangedArgs.AddedItems, true);
        }

        #endregion

        #endregion

        #region Connected Connectors

        public ICollectionView ConnectedConnectors { get; private set; }

        /// <summary>
        /// The connected view starts sorted by Name; UpdateState switches it to Sequence when the
        /// target is a socket.
        /// </summary>
        private void CreateConnectedConnectorsView()
        {
            m_connectedViewSource = new CollectionViewSource();
            m_connectedViewSource.Source = m_connected;
            ReplaceConnectedViewSortDescription("Name");

            ConnectedConnectors = m_connectedViewSource.View;
        }

        private SortDescription CreateSortDescription(string propertyName)
        {
            return new SortDescription(propertyName, ListSortDirection.Ascending);
        }

        /// <summary>
        /// Sort descriptions are changed on the view source's dispatcher. With no dispatcher, or on
        /// its own thread, the change runs inline; otherwise it is invoked synchronously at
        /// DataBind priority.
        /// </summary>
        private void ReplaceConnectedViewSortDescription(string propertyName)
        {
            Dispatcher dispatcher = m_connectedViewSource.Dispatcher;

            var operation =
                new Action(() =>
                    {
                        m_connectedViewSource.SortDescriptions.Clear();

                        var description = CreateSortDescription(propertyName);
                        m_connectedViewSource.SortDescriptions.Add(description);
                    });

            if (dispatcher == null || dispatcher.CheckAccess())
            {
                operation();
            }
            else
            {
                dispatcher.Invoke(DispatcherPriority.DataBind, operation);
            }
        }
        #endregion

        #region Available Connectors

        public ICollectionView AvailableConnectors { get; private set; }

        /// <summary>
        /// The available view is always sorted by Name, so no reference to its source is kept.
        /// </summary>
        private void CreateAvailableConnectorsView()
        {
            var viewSource = new CollectionViewSource();
            viewSource.Source = m_available;
            viewSource.SortDescriptions.Add(new SortDescription("Name", ListSortDirection.Ascending));

            AvailableConnectors = viewSource.View;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set to true when a worker starts, and back to false once the active worker's result has
        /// been applied.
        /// </summary>
        public bool IsUpdating
        {
            get { return m_isUpdating; }
            private set { SetProperty(ref m_isUpdating, value, () => IsUpdating); }
        }

        /// <summary>
        /// True only when the current target is an ISocket. It gates Advance and Defer and selects
        /// the Sequence sort.
        /// </summary>
        public bool CanChangeConnectedSequence
        {
            get { return m_canChangeConnectedSequence; }
            private set { SetProperty(ref m_canChangeConnectedSequence, value, () => CanChangeConnectedSequence); }
        }

        /// <summary>
        /// Joins host and connector names, for example host "Mixer" and user name "Input" give
        /// "Mixer.Input"; with no host only the user name is returned.
        /// </summary>
        public static string GetCombinedName(IConnector connector)
        {
            var host = connector.Host;

            if (host != null)
            {
                return string.Format("{0}.{1}", host.Name, connector.UserName);
            }
            else
            {
                return connector.UserName;
            }
        }

        public string ConnectedColumnHeader
        {
            get { return m_connectedColumnHeader; }
            private set { SetProperty(ref m_connectedColumnHeader, value, () => ConnectedColumnHeader); }
        }

        public string AvailableColumnHeader
        {
            get { return m_availableColumnHeader; }
            private set { SetProperty(ref m_availableColumnHeader, value, () => AvailableColumnHeader); }
        }

        /// <summary>
        /// With no target the headers are formatted with an empty name.
        /// </summary>
        private void SetColumnHeaders()
        {
            var target = m_targetConnector;
            var targetName = target == null ? string.Empty : GetCombinedName(target);

            ConnectedColumnHeader = string.Format(TextResources.ColHeader_ConnectedTo, targetName);
            AvailableColumnHeader = string.Format(TextResources.ColHeader_AvailableToConnectTo, targetName);
        }
        #endregion

        private void SetActiveConnectorService(IConnectorService service)
        {
            m_activeService = service;
            RefreshInBatch();
        }

        /// <summary>
        /// The unused parameter lets this serve as the handler for the
        /// "BatchRefreshConnectionManager" message.
        /// </summary>
        private void RefreshInBatch(object obj = null)
        {
            m_batchManager.PerformUniquePostBatchOperation(Refresh);
        }

        #region Background Work

        /// <summary>
        /// Snapshots the service and all current view models into an array on the calling thread,
        /// so the background work does not read the live collections.
        /// </summary>
        internal void Refresh()
        {
            var state = new RefreshOperationState()
            {
                Service = m_activeService,
                ExistingViewModels = Enumerable.Concat(m_connected, m_available).ToArray()
            };

            PerformBackgroundOperation(state, GatherConnectionDetails, UpdateState);
        }

        /// <summary>
        /// Each call replaces m_activeWorker. A worker already running is not stopped, but
        /// UpdateState ignores its result when it completes.
        /// </summary>
        private void PerformBackgroundOperation(RefreshOperationState state,
                                                Action<DoWorkEventArgs> doWorkAction,
                                                Action<BackgroundWorker, RunWorkerCompletedEventArgs> completedAction)
        {
            // to stop retrigger exceptions, record the new active item within a lock
            // while more than one thread shouldn't get to this point - it's better to 
            // be safe rather than sorry!
            lock (m_lock)
            {
                IsUpdating = true;

                m_activeWorker = new BackgroundWorker();
                m_activeWorker.DoWork += (s, e) => doWorkAction(e);
                // The sender is passed on, so UpdateState can tell whether the finishing worker is
                // still the active one.
                m_activeWorker.RunWorkerCompleted += (s, e) => completedAction((BackgroundWorker)s, e);

                m_activeWorker.RunWorkerAsync(state);
            }
        }

        /// <summary>
        /// When there is no service or no selected connector, Result stays null, which UpdateState
        /// treats as "no target" and empties both lists.
        /// </summary>
        private void GatherConnectionDetails(DoWorkEventArgs args)
        {
            /***** THIS IS DONE ON A BACKGROUND THREAD *****/

            var state = (RefreshOperationState)args.Argument;
            var service = state.Service;
            args.Result = null;

            if (service != null)
            {
                var target = service.SelectedConnector;

                if (target != null)
                {
                    state.SelectedConnector = target;

                    IConnector[] connected = service.GetConnectedConnectors(target);
                    IConnector[] available = service.GetCandidatesForConnection(target);

                    // Only connected view models get a double-click action.
                    state.ConnectedViewModels = GetOrCreateViewModels(state.ExistingViewModels, connected, target, true);
                    state.AvailableViewModels = GetOrCreateViewModels(state.ExistingViewModels, available, target, false);

                    args.Result = state;
                }
            }
        }

        /// <summary>
        /// View models whose subject is in connectors are reused and pointed at the target, and the
        /// rest are created. For example, with connectors [X,Y,Z] and an existing view model for Y,
        /// the result is [Y,X,Z] with Sequence Y=1, X=0, Z=2. The returned order is not the
        /// connector order; the view sorts it. If a connector appears twice, one view model serves
        /// both and keeps the later index.
        /// </summary>
        private ConnectorViewModel[] GetOrCreateViewModels(ConnectorViewModel[] existingViewModels, IConnector[] connectors, 
                                                           IConnector target, bool setDoubleClickAction)
        {
            // Re-use any existing ViewModels whose attached connections match the supplied connectors...
            var reused = existingViewModels.Where(vm => connectors.Contains(vm.Subject));

            foreach (var viewModel in reused)
            {
                // A reused view model may have been built for a different target, so it is
                // re-pointed at the current one.
                viewModel.SetOtherConnector(target);
            }

            // Find remaining connectors...
            var remaining = connectors.Except(reused.Select(vm => vm.Subject));

            // ...and create viewmodels...
            var none = remaining.Select(c => new ConnectorViewModel(c, target, ConnectorStateChanged));

            // ...then flatten
            var unsorted = reused.Concat(none).ToArray();

            // number the viewmodels according to the original list...
            for (int i = 0; i < connectors.Length; ++i)
            {
                var viewModel = unsorted.First(vm1 => vm1.Subject == connectors[i]);

                viewModel.Sequence = i;

                // only the connected viewmodels get a double click action
                viewModel.DoubleClickAction = setDoubleClickAction ? PerformItemAction : (Action<ConnectorViewModel>)null;
            }

            return unsorted;
        }

        /// <summary>
        /// Double-clicking a connected item pans and zooms to its connection, subject to the same
        /// conditions as keyboard navigation.
        /// </summary>
        private void PerformItemAction(ConnectorViewModel viewModel)
        {
            PerformItemAction(viewModel.Subject);
        }

        /// <summary>
        /// Passed to each new view model as its state-change callback. Removing and re-adding the
        /// item raises remove and add notifications in whichever list holds it; a view model in
        /// neither list is left alone.
        /// </summary>
        private void ConnectorStateChanged(ConnectorViewModel viewModel)
        {
            /***** THIS IS CALLED ON SYNCHRONISING CONTEXT *****/

            // move the viewModel to the end of the list that holds it
            if (m_connected.Remove(viewModel))
            {
                m_connected.Add(viewModel);
            }
            else if (m_available.Remove(viewModel))
            {
                m_available.Add(viewModel);
            }
        }

        /// <summary>
        /// Runs under m_lock and applies only the active worker's result. It deselects on a target
        /// change, clears and refills both lists in a batch, switches target and sort, discards
        /// view models no longer listed and rebuilds the headers.
        /// </summary>
        private void UpdateState(BackgroundWorker worker, RunWorkerCompletedEventArgs args)
        {
            /***** THIS IS CALLED ON SYNCHRONISING CONTEXT *****/

            // to avoid race conditions between this event running and an update operation occuring...
            lock (m_lock)
            {
                var state = (RefreshOperationState)args.Result;

                if (ReferenceEquals(worker, m_activeWorker))
                {
                    try
                    {
                        // Selection is cleared before the lists change, so selected flags do not
                        // carry over to a different target.
                        if (WillChangeTarget(state))
                        {
                            DeselectAllConnectors();
                        }

                        // Without a result, every listed view model becomes unused. With a result,
                        // the snapshot is the starting set, and those still listed are removed
                        // below.
                        IEnumerable<ConnectorViewModel> unused = state == null ? Enumerable.Concat(m_connected, m_available).ToArray() : state.ExistingViewModels;

                        m_connected.StartBatch();
                        m_available.StartBatch();

                        m_connected.Clear();
                        m_available.Clear();

                        if (state == null)
                        {
                            CanChangeConnectedSequence = false;
                            SetTargetConector(null);
                        }
                        else
                        {
                            var target = state.SelectedConnector;

                            SetTargetConector(target);

                            // Reordering and the Sequence sort apply only to sockets; other
                            // targets sort by Name.
                            CanChangeConnectedSequence = target is ISocket;

                            ReplaceConnectedViewSortDescription(CanChangeConnectedSequence ? "Sequence" : "Name");

                            m_connected.AddRange(state.ConnectedViewModels);
                            m_available.AddRange(state.AvailableViewModels);

                            // For example, with snapshot {A,B,C}, connected {A} and available {D},
                            // B and C are discarded. D was created by this run, so it is not in
                            // the snapshot and is kept.
                            unused = unused.Except(m_connected).Except(m_available);
                        }

                        Discard(unused);

                        SetColumnHeaders();
                    }
                    finally
                    {
                        // The finally block ends both batches and clears the updating state even
                        // if applying the result throws.
                        m_connected.EndBatch();
                        m_available.EndBatch();

                        IsUpdating = false;
                        m_activeWorker = null;
                    }
                }
                else
                {
                    // need to discard any new items, as they may not be used
                    if (state != null)
                    {
                        // A stale run's newly created view models are listed nowhere, so they are
                        // discarded; its reused ones still belong to the live lists and are kept.
                        Discard(state.NewViewModels);
                    }
                }
            }
        }

        private void Discard(IEnumerable<ConnectorViewModel> viewModels)
        {
            foreach (var viewModel in viewModels)
            {
                viewModel.Discard();
            }
        }

        /// <summary>
        /// Carries the service and snapshot to the worker, and carries the chosen target and the
        /// new lists back. Unset arrays read as a shared empty array.
        /// </summary>
        private sealed class RefreshOperationState
        {
            private ConnectorViewModel[] m_existingViewModels;
            private ConnectorViewModel[] m_connectedViewModels;
            private ConnectorViewModel[] m_availableViewModels;
            public IConnectorService Service { get; set; }
            public IConnector SelectedConnector { get; set; }
            public ConnectorViewModel[] ExistingViewModels
            {
                get { return m_existingViewModels ?? Empty; }
                set { m_existingViewModels = value; }
            }

            public ConnectorViewModel[] ConnectedViewModels
            {
                get { return m_connectedViewModels ?? Empty; }
                set { m_connectedViewModels = value; }
            }

            public ConnectorViewModel[] AvailableViewModels
            {
                get { return m_availableViewModels ?? Empty; }
                set { m_availableViewModels = value; }
            }

            /// <summary>
            /// The view models created by this run: those in either result list but not in the
            /// snapshot.
            /// </summary>
            public ConnectorViewModel[] NewViewModels
            {
                get
                {
                    return ConnectedViewModels.Union(AvailableViewModels).Except(ExistingViewModels).ToArray();
                }
            }

            // cache the empty array to avoid creating it every time it's required!
            private static readonly ConnectorViewModel[] Empty = new ConnectorViewModel[0];
        }

        #endregion

        #region Connection state change event subscription

        /// <summary>
        /// Reads false when no "ProjectRunning" message has been cached.
        /// </summary>
        private bool ProjectIsRunning
        {
            get
            {
                bool isRunning;

                if (!m_cache.GetMostRecentMessage<bool>("ProjectRunning", out isRunning))
                {
                    isRunning = false;
                }

                return isRunning;
            }
        }

        /// <summary>
        /// Subscriptions move only when the target reference changes; the host is captured together
        /// with the target.
        /// </summary>
        private void SetTargetConector(IConnector target)
        {
            var targetHost = target == null ? null : target.Host;

            if (!ReferenceEquals(m_targetConnector, target))
            {
                Unsubscribe(m_targetConnector, m_targetConnectorHost);
                Subscribe(target, targetHost);

                m_targetConnector = target;
                m_targetConnectorHost = targetHost;
            }
        }

        /// <summary>
        /// A null result means the target becomes null, which is a change only when a target is
        /// currently set.
        /// </summary>
        private bool WillChangeTarget(RefreshOperationState state)
        {
            if (state != null)
            {
                return !ReferenceEquals(m_targetConnector, state.SelectedConnector);
            }
            else
            {
                return !ReferenceEquals(m_targetConnector, null);
            }
        }

        /// <summary>
        /// The target's Changed and the host's DependencyChanged events both rebuild the headers,
        /// which embed the host and connector names.
        /// </summary>
        private void Subscribe(IConnector target, IFeature host)
        {
            if (target != null)
            {
                target.Subscribe(ConnectorEvent.Changed, this);
            }

            if (host != null)
            {
                host.Subscribe(FeatureEvent.DependencyChanged, this);
            }
        }

        private void Unsubscribe(IConnector target, IFeature host)
        {
            if (target != null)
            {
                target.Unsubscribe(ConnectorEvent.Changed, this);
            }

            if (host != null)
            {
                host.Unsubscribe(FeatureEvent.DependencyChanged, this);
            }
        }

        /// <summary>
        /// The handler body is passed to Synchronise rather than run directly; only Changed
        /// rebuilds the headers, and other keys are ignored.
        /// </summary>
        public void OnEvent(object sender, KeyedEventArgs<ConnectorEvent> args)
        {
            this.Synchronise(() =>
                {
                    switch (args.Key)
                    {
                        case ConnectorEvent.Changed:
                            SetColumnHeaders();
                            break;
                    }
                });
        }

        public void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
        {
            this.Synchronise(() =>
            {
                switch (args.Key)
                {
                    case FeatureEvent.DependencyChanged:
                        SetColumnHeaders();
                        break;
                }
            });
        }

        #endregion

        #region Navigable Items implementation

        /// <summary>
        /// The navigation cursor, separate from the IsSelected flags used by the commands.
        /// </summary>
        private ConnectorViewModel m_selectedItem;
        public ConnectorViewModel SelectedItem
        {
            get { return m_selectedItem; }
            set { SetProperty(ref m_selectedItem, value, () => SelectedItem); }
        }

        protected override bool CanActionItem
        {
            get { return SelectedItem != null; }
        }

        protected override void GoToCurrent()
        {
            var viewModel = SelectedItem;

            if (viewModel != null)
            {
                PerformItemAction(viewModel.Subject);
            }
        }

        /// <summary>
        /// Steps backwards through the connected view and wraps around: with [A,B,C], A goes to C
        /// and C goes to B. It then pans to the new item.
        /// </summary>
        protected override void GoToPrevious()
        {
            var viewModel = SelectedItem;

            if (viewModel == null)
            {
                return;
            }

            var connected = ConnectedConnectors.Cast<ConnectorViewModel>().ToList();

            if (viewModel == connected[0])
            {
                SelectedItem = connected.Last();
            }
            else
            {
                int index = connected.IndexOf(viewModel);
                SelectedItem = connected[index - 1];
            }

            PerformItemAction(SelectedItem.Subject);
        }

        /// <summary>
        /// Steps forwards and wraps around: with [A,B,C], C goes to A. It then pans to the new
        /// item.
        /// </summary>
        protected override void GoToNext()
        {
            var viewModel = SelectedItem;

            if (viewModel == null)
            {
                return;
            }

            var connected = ConnectedConnectors.Cast<ConnectorViewModel>().ToList();

            if (viewModel == connected.Last())
            {
                SelectedItem = connected[0];
            }
            else
            {
                int index = connected.IndexOf(viewModel);
                SelectedItem = connected[index + 1];
            }

            PerformItemAction(SelectedItem.Subject);
        }
        
        /// <summary>
        /// Sends "PanAndZoomToConnection" only with a target, a subject and AutoPanAndZoom set, and
        /// only when the target still has a connection to the subject.
        /// </summary>
        private void PerformItemAction(IConnector subject)
        {
            var target = m_targetConnector;

            if (target != null && subject != null && AutoPanAndZoom)
            {
                var connection = target.GetConnection(subject);

                if (connection != null)
                {
                    Mediator.NotifyColleagues("PanAndZoomToConnection", connection);
                }
            }
        }

        #endregion

        /// <summary>
        /// Maps view models to their connections with the target and skips those without one;
        /// nothing is sent when there is no target.
        /// </summary>
        private void Highlight(System.Collections.IEnumerable items, bool highlight)
        {
            var target = m_targetConnector;

            if (target == null)
            {
                return;
            }

            var connections = items.Cast<ConnectorViewModel>()
                .Select(vm => target.GetConnection(vm.Subject))
                .Where(c => c != null);

            Highlight(connections, highlight);
        }

        private void Highlight(IEnumerable<Connection> connections, bool highlight)
        {
            foreach (var connection in connections)
            {
                Highlight(connection, highlight);
            }
        }

        private void Highlight(Connection c, bool highlight)
        {
            var state = new ConnectionHighlightState(c, highlight);
            // One "HighlightConnection" message is sent per connection, carrying the connection
            // and the on or off flag.
            Mediator.NotifyColleagues<ConnectionHighlightState>("HighlightConnection", state);
        }

        /// <summary>
        /// Closing deselects every item, so a reopened manager starts with no selection.
        /// </summary>
        public override bool IsOpen
        {
            get { return base.IsOpen; }
            set
            {
                base.IsOpen = value  ;

                if (!value)
                {
                    DeselectAllConnectors();
                }
            }
        }

        private void DeselectAllConnectors()
        {
            foreach (var viewModel in m_connected.Concat(m_available))
            {
                viewModel.IsSelected = false;
            }
        }

        protected override IUndoRedo GetActiveUndoRedoService()
        {
            return m_projectAdder.UndoRedo;
        }

        /// <summary>
        /// View models that dropped out of the lists were already discarded in UpdateState; here
        /// the ones still listed are discarded.
        /// </summary>
        protected override void OnDiscarding()
        {
            base.OnDiscarding();

            Discard(m_connected);
            Discard(m_available);
        }
    }
}
