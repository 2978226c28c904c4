/*
 * A view model for one feature on the design surface. It keeps plug and socket child view models
 * that mirror the feature's connectors and keeps each child's host position equal to its own. It
 * also tracks Busy, Enabled and batch-updating flags. Feature events reach the nested subscriber,
 * which runs each one through Synchronise and passes it to the name, API, connector-name, setting
 * or move handler, and collection changes run inside the batch manager. Mediator messages about
 * busy, enabled, group load and project running feed the flags through mitigator helpers, and a
 * project stop or an unloaded parent group resets them. OnDiscarding removes every subscription
 * the constructor makes and discards the children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Linq.Expressions;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Workspace;
using DALLETRA.ViewModel.UndoableActions;

namespace DALLETRA.ViewModel.Visuals
{
    public class FeatureVisualViewModel : FrameworkVisualViewModel
    {
        internal FeatureVisualViewModel( IFeature feature, 
                                                      IUndoableActionAdder adder,
                                                      IBatchManager batchManager,
                                                      IMediator mediator )
            : base( feature, adder, mediator )
        {
            ArgumentValidator.CheckForNullReference( batchManager, "batchManager" );
            m_batchManager = batchManager;
            // BatchManager_InBatchChanged copies the manager's InBatch into IsBatchUpdating, and
            // OnDiscarding removes this handler again.
            batchManager.Subscribe( BatchManager_InBatchChanged, false );

            // These messages are broadcast for any feature, so each handler checks the feature
            // itself. All four are unregistered in OnDiscarding with the same names and delegates.
            mediator.RegisterHandler<FeatureSettingChangedInfo>( "FeatureBusyChanged", UpdateBusyFlag );
            mediator.RegisterHandler<FeatureSettingChangedInfo>( "FeatureEnabledChanged", UpdateEnabledFlag );
            mediator.RegisterHandler<FeatureSettingChangedInfo>( "FeatureGroupLoadedChanged", ResetIfParentFeatureGroupUnloaded );
            mediator.RegisterHandler<bool>( "ProjectRunning", ResetIfProjectNotRunning );

            // The subscriber must exist before Subscribe(feature) below, because it is the object
            // registered for every feature and connectable event.
            m_featureSubscriber = new FeatureEventSubscriber( this );

            // Builds the plug and socket children before anything else needs them. Each child is
            // seeded with the current TopLeft as it is created.
            SetProperties( feature );
            Subscribe( feature );

            // Seeds Enabled from the model and puts the enabled mitigator into the matching state,
            // so later "FeatureEnabledChanged" values start from the real setting.
            RefreshEnabled();
        }

        private FeatureEventSubscriber m_featureSubscriber;

        /// <summary>
        /// Busy values from the mediator go through this mitigator before they are stored. Reset
        /// clears it when the project stops or the parent group unloads.
        /// </summary>
        private BooleanRaceConditionMitigator m_busyStateMitigator = new BooleanRaceConditionMitigator();
        protected override void AddWorkspaceProperties( WorkspaceInfo wi )
        {
            var feature = Feature;
            // Properties are saved only when this feature, or an ancestor of it, is among the
            // features being written.
            var ancestorOrEquivalentFeature = feature.FindEquivalentOrAncestor( wi.Features );
            if( ancestorOrEquivalentFeature != null )
            {
                // When container properties are excluded, a feature listed directly in the set is
                // skipped and only its descendants are saved. For example, with the set holding
                // group G, a child F of G is still saved because F itself is not in the set.
                if( !wi.ExcludeContainerWorkspaceProperties
                    || !wi.Features.Contains( feature ) )
                {
                    var properties = new FeatureWorkspaceProperties( feature.Parent,  feature );
                    properties.TopLeft = TopLeft;
                    properties.ZOrder = ZOrder;
                    wi.Add( properties );
                }
            }
        }

        private void UpdateBusyFlag( FeatureSettingChangedInfo info )
        {
            if( info.Feature == Feature )
            {
                // Busy updates are dropped while the project is not running. m_projectIsRunning
                // starts false and only a "ProjectRunning" message with true enables them.
                if( m_projectIsRunning )
                {
                    Busy = m_busyStateMitigator.SetValue( info.Value );
                }
            }
        }

        private bool m_busy;
        public bool Busy
        {
            get
            {
                return m_busy;
            }
            private set
            {
                SetProperty( ref m_busy, value, () => Busy );
            }
        }

        private BooleanRaceConditionMitigator m_enabledStateMitigator = new BooleanRaceConditionMitigator();
        private void UpdateEnabledFlag( FeatureSettingChangedInfo info )
        {
            if( info.Feature == Feature )
            {
                // Unlike Busy, enabled updates apply whether or not the project is running.
                Enabled = m_enabledStateMitigator.SetValue( info.Value );
            }
        }

        private void RefreshEnabled()
        {
            // Reads the value straight from the model, bypassing the mitigator. Set or Reset below
            // then lines the mitigator up with that value.
            var enabled = Feature.Enabled;
            Enabled = enabled;
            if( enabled )
            {
                m_enabledStateMitigator.Set();
            }
            else
            {
                m_enabledStateMitigator.Reset();
            }
        }

        private bool m_enabled;
        public bool Enabled
        {
            get
            {
                return m_enabled;
            }
            private set
            {
                SetProperty( ref m_enabled, value, () => Enabled );
            }
        }

        private void ResetIfParentFeatureGroupUnloaded( FeatureSettingChangedInfo info )
        {
            // Only an unload of this feature's own parent triggers a reset. A load, or any other
            // feature's group change, is ignored.
            if( info.Feature == Feature.Parent
                && !info.Value )
            {
                Reset();
            }
        }

        private bool m_projectIsRunning;
        private void ResetIfProjectNotRunning( bool isRunning )
        {
            // The flag is stored before the reset, so busy messages that arrive after a stop are
            // already dropped by UpdateBusyFlag.
            m_projectIsRunning = isRunning;
            if( !isRunning )
            {
                Reset();
            }
        }

        private void Reset()
        {
            // Both mitigators are cleared before the flags are rewritten. Busy is forced to false
            // and Enabled is read again from the model.
            m_busyStateMitigator.Reset();
            m_enabledStateMitigator.Reset();
            Busy = false;
            RefreshEnabled();
        }

        #region Set properties called by FeatureVisualViewModelCollection
        /// <summary>
        /// This method should be called when creating this view model freshly to initialise the values with from the saved workspace
        /// </summary>
        /// <param name="resolver"></param>
        /// <returns>True if properties read from resolver</returns>
        internal bool SetProperties( IWorkspaceResolver resolver )
        {
            // A null result means nothing was saved for this feature; TopLeft and ZOrder keep
            // their current values and false is returned. Setting TopLeft here also moves every
            // existing plug and socket child.
            var workspaceProperties = resolver.GetWorkspaceProperties<FeatureWorkspaceProperties>( Feature );
            var result = workspaceProperties != null;
            if( result )
            {
                TopLeft = workspaceProperties.TopLeft;
                ZOrder = workspaceProperties.ZOrder;
            }
            return result;
        }

        #endregion

        #region Workspace/Framework initialisation

        /// <summary>
        /// Never null, as ctor parameter must be IFeature
        /// </summary>
        internal IFeature Feature
        {
            get { return Model as IFeature; }
        }

        private void SetProperties( IFeature feature )
        {
            // The template name comes from the feature's runtime type, not the declared interface.
            TemplateName = GetFeatureTemplateName( feature );

            // Children are added in the order GetPlugs and GetSockets return them. Later API
            // updates insert new children by GetPosition against this order.
            foreach( var plug in feature.GetPlugs() )
            {
                PlugVisualViewModels.Add( Create(plug) );
            }

            foreach( var socket in feature.GetSockets() )
            {
                SocketVisualViewModels.Add( Create(socket) );
            }
        }

        public override Point TopLeft
        {
            get
            {
                return base.TopLeft;
            }
            set
            {
                // Every existing plug and socket gets the new position as its HostTopLeft, so
                // connectors move with the feature. Children created later are seeded separately
                // in Create.
                base.TopLeft = value;

                foreach( var plugViewModel in PlugVisualViewModels )
                {
                    plugViewModel.HostTopLeft = value;
                }
                foreach( var socketViewModel in SocketVisualViewModels )
                {
                    socketViewModel.HostTopLeft = value;
                }
            }
        }

        private string GetFeatureTemplateName( IFeature feature )
        {
            var type = feature.GetType();
            return FeatureUtils.GetTemplateName( type );
        }


        #region Subscribe plugs/sockets to connections
        /// <summary>
        /// Subscribe and Unsubscribe both walk these arrays, so an event added here is registered
        /// and released together. It also needs a case in the matching OnEvent switch to have any
        /// effect.
        /// </summary>
        private static readonly FeatureEvent[] s_relevantFeatureEvents = new FeatureEvent[]
        {
            FeatureEvent.NameChanged,
            FeatureEvent.ApiChanged,
            FeatureEvent.ConnectorNameChanged,
            FeatureEvent.SettingChanged
        };
        private static readonly ConnectableEvent[] s_relevantConnectableEvents = new ConnectableEvent[]
        {
            ConnectableEvent.SocketMoved,
            ConnectableEvent.PlugMoved
        };
        #endregion
        #endregion

        private void Subscribe( IFeature feature )
        {
            // All subscriptions use the single m_featureSubscriber, which is the same instance
            // Unsubscribe later passes back.
            foreach( var relevantEvent in s_relevantFeatureEvents )
            {
                feature.Subscribe( relevantEvent, m_featureSubscriber );
            }
            foreach( var relevantEvent in s_relevantConnectableEvents )
            {
                feature.Subscribe( relevantEvent, m_featureSubscriber );
            }
        }

        private void Unsubscribe( IFeature feature )
        {
            foreach( var relevantEvent in s_relevantFeatureEvents )
            {
                feature.Unsubscribe( relevantEvent, m_featureSubscriber );
            }
            foreach( var relevantEvent in s_relevantConnectableEvents )
            {
                feature.Unsubscribe( relevantEvent, m_featureSubscriber );
            }
        }

        public string Name
        {
            get 
            { 
                // Name reads and writes the model directly; the setter raises no notification
                // itself. PropertyChanged for Name is raised only by OnNameChanged, when the
                // feature reports NameChanged.
                return Feature.Name; 
            }
            set 
            {
                Feature.Name = value;
            }
        }


        private void OnNameChanged()
        {
            // The notification is raised through the batch manager's Execute rather than directly.
            m_batchManager.Execute( () => OnPropertyChanged( () => Name ) );
        }

        public string TemplateName { get; private set; }

        public override bool CanBePositioned
        {
            get { return true; }
        }

        private MvvmCore.SynchronisedObservableCollection<PlugVisualViewModel> m_plugVisualViewModels = new MvvmCore.SynchronisedObservableCollection<PlugVisualViewModel>();
        public ICollection<PlugVisualViewModel> PlugVisualViewModels
        {
            get { return m_plugVisualViewModels; }
        }

        private MvvmCore.SynchronisedObservableCollection<SocketVisualViewModel> m_socketVisualViewModels = new MvvmCore.SynchronisedObservableCollection<SocketVisualViewModel>();
        public ICollection<SocketVisualViewModel> SocketVisualViewModels
        {
            get { return m_socketVisualViewModels; }
        }

        private bool m_isBatchUpdating = false;
        private IBatchManager m_batchManager;

        private void BatchManager_InBatchChanged( object sender, EventArgs e )
        {
            // Mirrors the batch manager's state so bindings can react while a batch is in
            // progress.
            IsBatchUpdating = m_batchManager.InBatch;
        }

        public bool IsBatchUpdating
        {
            get
            {
                return m_isBatchUpdating;
            }
            private set
            {
                SetProperty( ref m_isBatchUpdating, value, () => IsBatchUpdating );
            }
        }


        private void UpdateApi( ApiChangedEventArgs args )
        {
            // Plug and socket removals and insertions run together in one batch Execute. The
            // breakpoint reload is posted afterwards, outside that delegate.
            m_batchManager.Execute( ()=>
                {
                    UpdatePlugApi(args.AddedPlugs, args.RemovedPlugs);
                    UpdateSocketApi( args.AddedSockets, args.RemovedSockets );
                });

            m_batchManager.PostBatchReloadBreakpoints();
        }

        private void UpdatePlugApi( IPlug[] addedPlugs, IPlug[] removedPlugs )
        {
            var feature = Feature;

            // remove
            var toRemove = m_plugVisualViewModels.Where( vm=> removedPlugs.Contains( vm.Model ) ).ToArray();
            m_plugVisualViewModels.RemoveRange( toRemove );
            Discard( toRemove );

            // add/insert
            var toAdd = Create(addedPlugs);
            foreach( var vm in toAdd )
            {
                // The position decides where the new child goes. With 3 children, position 5
                // appends at the end, position 3 inserts at index 3 (also the end) and position 1
                // inserts at index 1. A negative position means the feature does not place the
                // plug, so the new child is discarded without being added. Added plugs are handled
                // in array order, and each insert shifts the later entries.
                var index = feature.GetPosition( vm.Plug );
                if( index > m_plugVisualViewModels.Count )
                {
                    m_plugVisualViewModels.Add( vm );
                }
                else if( index >= 0 )
                {
                    m_plugVisualViewModels.Insert( index, vm );
                }
                else
                {
                    vm.Discard();
                }
            }
        }

        private void UpdateSocketApi( ISocket[] addedSockets, ISocket[] removedSockets )
        {
            var feature = Feature;

            // remove
            var toRemove = m_socketVisualViewModels.Where( vm=> removedSockets.Contains( vm.Model ) ).ToArray();
            m_socketVisualViewModels.RemoveRange( toRemove );
            Discard( toRemove );

            // add/insert
            var toAdd = Create(addedSockets);
            foreach( var vm in toAdd )
            {
                var index = feature.GetPosition( vm.Socket );
                if( index > m_socketVisualViewModels.Count )
                {
                    m_socketVisualViewModels.Add( vm );
                }
                else if( index >= 0 )
                {
                    m_socketVisualViewModels.Insert( index, vm );
                }
                else
                {
                    vm.Discard();
                }
            }
        }

        /// <summary>
        /// Unlike DiscardHostedConnectors, this path sends "HostedConnectorVisualViewModelRemoved"
        /// for each child before discarding it, so listeners can drop what they hold for it.
        /// </summary>
        private void Discard( HostedConnectorVisualViewModel[] viewModels )
        {
            foreach( var vm in viewModels )
            {
                Mediator.NotifyColleagues( "HostedConnectorVisualViewModelRemoved", vm );
                vm.Discard();
            }
        }

        private void MoveSocket( int from, int to )
        {
            // Only from is range-checked; an out-of-range from is ignored. The child is read
            // before the batch. For children A, B, C with from 0 and to 2, removing A leaves B, C
            // and inserting at 2 gives B, C, A.
            if( from < 0
                || from >= m_socketVisualViewModels.Count )
            {
                return;
            }
            var vm = m_socketVisualViewModels[from];

            m_batchManager.Execute( () =>
            {
                m_socketVisualViewModels.RemoveAt( from );
                m_socketVisualViewModels.Insert( to, vm );
            } );
        }

        private void MovePlug( int from, int to )
        {
            // Same move as MoveSocket, applied to plug children: an out-of-range from is ignored,
            // otherwise the child is removed at from and reinserted at to inside a batch.
            if( from < 0
                || from >= m_plugVisualViewModels.Count )
            {
                return;
            }
            var vm = m_plugVisualViewModels[from];

            m_batchManager.Execute( () =>
            {
                m_plugVisualViewModels.RemoveAt( from );
                m_plugVisualViewModels.Insert( to, vm );
            } );
        }

        private PlugVisualViewModel[] Create( IPlug[] plugs )
        {
            // Keeps the input order, which the insert loops in UpdatePlugApi and UpdateSocketApi
            // rely on.
            var result = new PlugVisualViewModel[plugs.Length];
            for( int i = 0; i < plugs.Length; ++i )
            {
                result[i] = Create( plugs[i] );
            }
            return result;
        }

        private PlugVisualViewModel Create( IPlug plug )
        {
            // Each child shares this view model's undo adder, batch manager and mediator.
            // HostTopLeft is seeded here because the TopLeft setter updates only children already
            // in the collections.
            var result = new PlugVisualViewModel(plug, UndoableActionAdder, m_batchManager, Mediator);
            result.HostTopLeft = TopLeft;
            return result;
        }

        private SocketVisualViewModel[] Create( ISocket[] sockets )
        {
            var result = new SocketVisualViewModel[sockets.Length];
            for( int i = 0; i < sockets.Length; ++i )
            {
                result[i] = Create( sockets[i] );
            }
            return result;
        }

        private SocketVisualViewModel Create( ISocket socket )
        {
            var result = new SocketVisualViewModel(socket, UndoableActionAdder, m_batchManager, Mediator);
            result.HostTopLeft = TopLeft;
            return result;
        }


        private void AddChangeConnectorNameUndoableAction( IConnector connector, string oldName )
        {
            // Records the connector rename on the undo stack, passing the old name reported by the
            // event.
            UndoableActionAdder.TryAddUndoableAction<ChangeConnectorUserNameUndoableAction>( connector, oldName, Mediator );
        }


        protected override void OnDiscarding()
        {
            // Handlers are released in reverse of the constructor: batch manager and mediator
            // first, then the feature events, so no handler runs on a view model that is half torn
            // down.
            m_batchManager.Unsubscribe( BatchManager_InBatchChanged );

            var mediator = Mediator;
            mediator.UnregisterHandler<FeatureSettingChangedInfo>( "FeatureBusyChanged", UpdateBusyFlag );
            mediator.UnregisterHandler<FeatureSettingChangedInfo>( "FeatureEnabledChanged", UpdateEnabledFlag );
            mediator.UnregisterHandler<FeatureSettingChangedInfo>( "FeatureGroupLoadedChanged", ResetIfParentFeatureGroupUnloaded );
            mediator.UnregisterHandler<bool>( "ProjectRunning", ResetIfProjectNotRunning );

            Unsubscribe( Feature );
            // ToArray takes a snapshot before the children are discarded. These children are
            // discarded without the mediator removal message that Discard sends.
            DiscardHostedConnectors( SocketVisualViewModels.ToArray() );
            DiscardHostedConnectors( PlugVisualViewModels.ToArray() );

            base.OnDiscarding();
        }

        private void DiscardHostedConnectors( HostedConnectorVisualViewModel[] viewModels )
        {
            foreach( var vm in viewModels )
            {
                vm.Discard();
            }
        }

        #region key subscriber class
        /// <summary>
        /// Class is used to marshall PartFeature events back to the UI thread.
        /// </summary>
        private class FeatureEventSubscriber : IKeyedEventSubscriber<FeatureEvent>, IKeyedEventSubscriber<ConnectableEvent>
        {
            /// <summary>
            /// The host whose private handlers each event is passed to, and whose Synchronise
            /// marshals the call.
            /// </summary>
            private FeatureVisualViewModel m_host;
            public FeatureEventSubscriber( FeatureVisualViewModel host )
            {
                m_host = host;
            }

            IMediator Mediator
            {
                get { return m_host.Mediator; }
            }

            public void OnEvent( object sender, KeyedEventArgs<FeatureEvent> args )
            {
                // Keys not listed in the switch are ignored.
                m_host.Synchronise( () =>
                {
                    switch( args.Key )
                    {
                        case FeatureEvent.NameChanged:
                            m_host.OnNameChanged();
                            break;
                        case FeatureEvent.ApiChanged:
                            m_host.UpdateApi( args.InnerEventArgs as ApiChangedEventArgs );
                            break;
                        case FeatureEvent.ConnectorNameChanged:
                            // Passes the connector and its previous name on, so the rename can be
                            // recorded for undo.
                            var eventArgs = args.InnerEventArgs as ConnectorUserNameChangedEventArgs;
                            m_host.AddChangeConnectorNameUndoableAction( eventArgs.Connector, eventArgs.OldValue );
                            break;
                        case FeatureEvent.SettingChanged:
                            m_host.RefreshEnabled();
                            break;
                    }
                } );
            }

            public void OnEvent( object sender, KeyedEventArgs<ConnectableEvent> args )
            {
                // The inner arguments are cast before marshalling. A wrong type therefore throws
                // on the thread that raised the event, not inside Synchronise.
                var eventArgs = (ConnectableEventArgs) args.InnerEventArgs;
                m_host.Synchronise( () =>
                    {
                        switch( args.Key )
                        {
                            case ConnectableEvent.SocketMoved:
                                m_host.MoveSocket( eventArgs.FromPosition, eventArgs.ToPosition );
                                break;
                            case ConnectableEvent.PlugMoved:
                                m_host.MovePlug( eventArgs.FromPosition, eventArgs.ToPosition );
                                break;
                        }
                    } );
            }
        }
        #endregion
    }
}
