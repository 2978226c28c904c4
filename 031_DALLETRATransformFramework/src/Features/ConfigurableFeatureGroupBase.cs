/*
 * Lets a feature group expose gateway connectors on its own API, each paired with an inner
 * connector of the opposite kind that lives in a connector adapter. Each pair is stored under both
 * keys in an association map, and an index issued at creation maps to the socket to fire when a
 * plug callback carrying that index runs. Signals on a gateway plug go inward through the adapter,
 * and signals on the inner plug of a gateway socket go out through the group's own socket. Include
 * and Exclude move existing proxies on and off the API after raising cancellable changing events,
 * and renames are mirrored between partners. The maps are not serialized directly: they are
 * flattened into tuple arrays just before serialization and rebuilt after deserialization.
 */
namespace DALLETRA.TransformFramework.Features
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using DALLETRA.Events;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Connections;
    using DALLETRA.TransformFramework.Features.Utilities;
    using DALLETRA.TransformFramework.Server;

    [Serializable]
    public abstract class ConfigurableFeatureGroupBase : FeatureGroup, IConfigurableFeatureGroup
    {
        /// <summary>
        /// Maps each index from GetNextPlugIndex to the socket fired when a plug callback passes
        /// that index. It is rebuilt from m_indexedSocketArray after deserialization.
        /// </summary>
        [NonSerialized]
        private Dictionary<Int32, ISocket> m_indexedSockets;
        /// <summary>
        /// Serialized snapshot of m_indexedSockets. It is filled only in OnSerializing and set to
        /// null again once deserialization has rebuilt the dictionary.
        /// </summary>
        private Tuple<Int32, ISocket>[] m_indexedSocketArray;
        /// <summary>
        /// Serialized snapshot of m_connectorAssociations, holding one (proxy, inner) tuple per
        /// included proxy. The reverse direction is restored on load.
        /// </summary>
        private Tuple<IConnector, IConnector>[] m_associatedConnectorArray;
        /// <summary>
        /// Last index issued. It is not serialized, so deserialization recomputes it from the
        /// restored keys.
        /// </summary>
        [NonSerialized]
        private Int32 m_plugIndex;
        /// <summary>
        /// Holds the inner connectors (the sockets of gateway plugs and the plugs of gateway
        /// sockets) along with the entry and exit points, and it fires them.
        /// </summary>
        private ConnectorAdapter m_adapter;
        /// <summary>
        /// Gateway or included plugs that are currently on the group's API. These act as proxies
        /// for the inner sockets.
        /// </summary>
        private List<IPlug> m_includedPlugs = new List<IPlug>();
        /// <summary>
        /// Gateway or included sockets that are currently on the group's API. These act as proxies
        /// for the inner plugs.
        /// </summary>
        private List<ISocket> m_includedSockets = new List<ISocket>();
        [NonSerialized]
        private Dictionary<IConnector, IConnector> m_connectorAssociations;
        [NonSerialized]
        private List<IPlug> m_excludedPlugs;
        [NonSerialized]
        private List<ISocket> m_excludedSockets;

        #region Ctor

        protected ConfigurableFeatureGroupBase()
            : base()
        {

        }

        protected ConfigurableFeatureGroupBase(String name)
            : base(name)
        {

        }

        #endregion

        #region Instantiate

        protected override void Instantiate()
        {
            // Fix up to get ready to create the API - don't use 
            // the public properties which will complain
            // because nothing's been created yet.

            base.Instantiate();

            // The adapter receives this group so that it is owned by it. Anything that adds or
            // triggers connectors depends on it being created here.
            m_adapter = new ConnectorAdapter(this);
        }

        #endregion

        #region Serialisation

        /// <summary>
        /// Creates empty containers for the state that serialization does not carry.
        /// Deserialization then refills the indexed sockets and associations.
        /// </summary>
        protected override void InitialiseNonSerialisedState()
        {
            base.InitialiseNonSerialisedState();

            // Create all non serialised objects and relationships

            this.m_indexedSockets = new Dictionary<Int32, ISocket>();
            this.m_connectorAssociations = new Dictionary<IConnector, IConnector>();
            this.m_excludedPlugs = new List<IPlug>();
            this.m_excludedSockets = new List<ISocket>();
        }

        /// <summary>
        /// Base runs first so the serialized lists and the snapshot arrays are in place. After
        /// that, the dictionaries, index counter and name subscriptions are rebuilt from them.
        /// </summary>
        protected override void OnInstanceDeserialization(System.Runtime.Serialization.StreamingContext context)
        {
            // Create all non serialised objects and relationships

            base.OnInstanceDeserialization(context); // serialised lists and stuff set up by this stage.

            foreach (Tuple<Int32, ISocket> tuple in this.m_indexedSocketArray)
            {
                this.m_indexedSockets[tuple.Item1] = tuple.Item2;
            }
            this.m_indexedSocketArray = null;

            // The next GetNextPlugIndex call must go past every restored key. For example, keys 1,
            // 2 and 5 give 5, so the next index is 6; with no keys the counter starts at 0 and the
            // first index is 1.
            this.m_plugIndex = this.m_indexedSockets.Any() ? this.m_indexedSockets.Keys.Max() : 0;

            foreach (Tuple<IConnector, IConnector> tuple in this.m_associatedConnectorArray)
            {
                this.m_connectorAssociations[tuple.Item1] = tuple.Item2;
                // Only proxy-to-inner was saved, so both directions are written back here to
                // restore the two-way lookup.
                this.m_connectorAssociations[tuple.Item2] = tuple.Item1;
            }
            this.m_associatedConnectorArray = null;

            // We need to hook back up any of the proxy connectors (lists above)
            // that are subscribed to connectors within the group.

            foreach(IPlug plug in InnerPlugs)
            {
                // Re-registers this group for display-name events on the inner connectors of the
                // included proxies, so that renames are mirrored again after loading.
                Subscribe(plug);
            }

            foreach (ISocket socket in InnerSockets)
            {
                Subscribe(socket);
            }
        }

        [System.Runtime.Serialization.OnSerializing]
        void OnSerializing(System.Runtime.Serialization.StreamingContext context)
        {
            // Both snapshots are taken just before the object graph is written, so they reflect
            // the state at that moment.
            this.m_indexedSocketArray = this.CreateIndexedSocketTuples().ToArray();
            
            this.m_associatedConnectorArray = this.CreateAssociatedConnectorTuples().ToArray();
        }

        /// <summary>
        /// Keeps an index entry only if its socket is an included gateway socket, or an inner
        /// socket whose partner plug is an included gateway plug. Entries tied to excluded proxies
        /// are therefore not written out.
        /// </summary>
        private IEnumerable<Tuple<Int32, ISocket>> CreateIndexedSocketTuples()
        {
            IPlug[] socketProxies = InnerSocketProxies;

            ISocket[] plugProxies = InnerPlugProxies;

            foreach (var kvp in this.m_indexedSockets)
            {
                ISocket socket = kvp.Value;

                if (plugProxies.Contains(socket))
                { // socket is a plug proxy.
                    yield return new Tuple<Int32, ISocket>(kvp.Key, kvp.Value);
                }
                else
                { // socket is an inner socket.
                    var proxy = GetAssociatedPlug(socket);

                    if (proxy != null && socketProxies.Contains(proxy))
                    {
                        yield return new Tuple<Int32, ISocket>(kvp.Key, kvp.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Yields one tuple per included proxy. The dictionary indexer throws KeyNotFoundException
        /// if a proxy has no partner.
        /// </summary>
        private IEnumerable<Tuple<IConnector, IConnector>> CreateAssociatedConnectorTuples()
        {
            foreach (var proxy in InnerConnectorProxies)
            {
                var inner = m_connectorAssociations[proxy];

                yield return new Tuple<IConnector, IConnector>(proxy, inner);
            }
        }

        #endregion

        #region Plug/Socket Management

        private Int32 GetNextPlugIndex()
        {
            // Atomic increment, so concurrent callers never get the same index. Starting from 0,
            // the first index handed out is 1.
            return Interlocked.Increment(ref this.m_plugIndex);
        }

        /// <summary>
        /// Returns true here. A subclass that returns false makes every public configuration method
        /// throw through CheckCanConfigure.
        /// </summary>
        [Browsable(false)]
        public virtual Boolean CanConfigure
        {
            get
            {
                return true;
            }
        }

        private void CheckCanConfigure()
        {
            if (!CanConfigure)
            {
                throw new InvalidOperationException(String.Format("This {0} does not support API configuration.", this.GetType().FullName));
            }
        }

        /// <summary>
        /// The new plug's callback receives its index, which ReceiveOuter1 uses to find the inner
        /// socket created here.
        /// </summary>
        public Boolean AddGatewayPlug(String name)
        {
            CheckCanConfigure();

            return this.AddGatewayPlug(name, 
                index => this.CreatePlug(name, this.ReceiveOuter1, index),
                () => this.CreateSocket(name));
        }

        public Boolean AddGatewayPlug<T>(String name)
        {
            CheckCanConfigure();

            return AddGatewayPlug(name,
                index => this.CreatePlug<T>(name, this.ReceiveOuter2<T>, index),
                () => this.CreateSocket<T>(name));
        }

        /// <summary>
        /// An index is consumed even if the change is then cancelled, which leaves a gap in the
        /// sequence. Both changing events are raised before anything is checked, so the second one
        /// is raised even when the first is cancelled.
        /// </summary>
        private Boolean AddGatewayPlug(String name, Func<Int32, IPlug> plugFunc, Func<ISocket> socketFunc)
        {
            Int32 index = GetNextPlugIndex();

            IPlug plug = plugFunc(index);

            ISocket socket = socketFunc();

            // e1 describes the new plug on the outer API, and e2 describes the new inner socket on
            // the inward-facing API.
            ApiChangingEventArgs e1 = new ApiChangingEventArgs(null, new IPlug[] { plug }, true); // plug is added, so it is like a trigger.
            
            ApiChangingEventArgs e2 = new ApiChangingEventArgs(new ISocket[] { socket }, null, true);

            OnApiChanging(e1);

            OnInwardFacingApiChanging(e2);

            // Short-circuit evaluation means AddPlug is never called if either event was
            // cancelled. AddPlug returning false also leaves every map untouched.
            Boolean changed = !e1.Cancel && !e2.Cancel && this.AddPlug(plug);

            if (changed)
            {
                m_includedPlugs.Add(plug);

                // Binds the index to the inner socket, so that the plug's ReceiveOuter1 callback
                // fires this socket through the adapter.
                m_indexedSockets[index] = socket;

                m_connectorAssociations[plug] = socket;

                m_connectorAssociations[socket] = plug;

                // The adapter must hold the inner socket before Trigger can fire it.
                m_adapter.Add(socket);

                // Watches the inner socket's display-name events so that a rename there can be
                // copied to the proxy plug.
                this.Subscribe(socket);

                OnApiChanged(new ApiChangedEventArgs(null, new IPlug[] { plug }, true));

                OnInwardFacingApiChanged(socket);
            }

            return changed;
        }

        /// <summary>
        /// Here the inner side is a plug made by the factory and registered only with the adapter.
        /// Its callback, ReceiveInner1, fires the group's own socket.
        /// </summary>
        public Boolean AddGatewaySocket(String name)
        {
            CheckCanConfigure();

            ConnectorFactory factory = FactoryProvider.GetConnectorFactory();

            return AddGatewaySocket(name, 
                () => this.CreateSocket(name),
                index => factory.CreatePlug(name, this.ReceiveInner1, index));
        }

        public Boolean AddGatewaySocket<T>(String name)
        {
            CheckCanConfigure();

            ConnectorFactory factory = FactoryProvider.GetConnectorFactory();

            return AddGatewaySocket(name,
                () => this.CreateSocket<T>(name),
                index => factory.CreatePlug<T>(name, this.ReceiveInner2<T>, index));
        }

        /// <summary>
        /// Mirrors the plug variant, except that the socket is created before the index is taken.
        /// </summary>
        private Boolean AddGatewaySocket(String name, Func<ISocket> socketFunc, Func<Int32, IPlug> plugFunc)
        {
            ISocket socket = socketFunc();

            Int32 index = GetNextPlugIndex();

            IPlug plug = plugFunc(index);

            ApiChangingEventArgs e1 = new ApiChangingEventArgs(new ISocket[] { socket }, null, true);

            ApiChangingEventArgs e2 = new ApiChangingEventArgs(null, new IPlug[] { plug }, true); // plug is added so it is like a trigger.

            OnApiChanging(e1);

            OnInwardFacingApiChanging(e2);

            Boolean changed = !e1.Cancel && !e2.Cancel && this.AddSocket(socket);

            if (changed)
            {
                m_includedSockets.Add(socket);

                // Binds the index to the group's outward socket, so that the inner plug's callback
                // fires that socket.
                m_indexedSockets[index] = socket;

                m_connectorAssociations[plug] = socket;

                m_connectorAssociations[socket] = plug;

                m_adapter.Add(plug);

                this.Subscribe(plug);

                OnApiChanged(new ApiChangedEventArgs(new ISocket[] { socket }, null, true));

                OnInwardFacingApiChanged(plug);
            }

            return changed;
        }

        private Boolean CandidateConnectorNameIsOk(String name)
        {
            // Delegates the name check to the adapter, which holds the inner connectors.
            return m_adapter.CandidateConnectorUserNameIsOk(name);
        }

        private void Subscribe(IConnector connector)
        {
            // Registers this group for both the changing and the changed display-name events of
            // the connector.
            connector.Subscribe(ConnectorEvent.DisplayNameChanging, this);

            connector.Subscribe(ConnectorEvent.DisplayNameChanged, this);
        }

        private void Unsubscribe(IConnector connector)
        {
            connector.Unsubscribe(ConnectorEvent.DisplayNameChanging, this);

            connector.Unsubscribe(ConnectorEvent.DisplayNameChanged, this);
        }

        #endregion
        
        #region Feature & Connector Event Handling


        /// <summary>
        /// Vets a rename against the connector's partner. If the base handler or an earlier step
        /// cancelled the rename, nothing more is checked.
        /// </summary>
        protected override void ConnectorUserNameChanging(IFeature sender, ConnectorUserNameChangingEventArgs e)
        {
            base.ConnectorUserNameChanging(sender, e);

            if (e.Cancel)
            {
                return;
            }

            IConnector inner;

            // The comparison with the partner's current name stops the mirroring loop. After
            // ConnectorUserNameChanged copies "A" from one side to the other, the second rename
            // sees its partner already named "A" and skips every check.
            if (m_connectorAssociations.TryGetValue(e.Connector, out inner) && inner.UserName != e.NewValue)
            { // We are in a chain, we are not in a connector adapter, and the connectors username has actually changed (ie we are not just re renaming its original value.
                if (!CandidateConnectorNameIsOk(e.NewValue))
                {
                    e.Cancel = true;

                    return;
                }

                // The partner is a proxy, so the connector being renamed is an inner one. Its new
                // name will also reach the group's API, so it must be unique there and a
                // cancellable changing event is raised for the proxy.
                if (InnerConnectorProxies.Contains(inner))
                {
                    if (ConnectorUserNameExists(e.NewValue))
                    {
                        e.Cancel = true;

                        return;
                    }
                    else
                    {
                        ConnectorUserNameChangingEventArgs ee = new ConnectorUserNameChangingEventArgs(inner, inner.UserName, e.NewValue);

                        OnConnectorUserNameChanging(ee);

                        if (ee.Cancel)
                        {
                            e.Cancel = true;

                            return;
                        }
                    }
                }
            }
            else
            {
                // Input and Output have no partner but still live in the adapter, so their new
                // names must pass the adapter's check.
                if (e.Connector == Input || e.Connector == Output)
                { // connector is both in the chain and inwards facing.
                    if (!CandidateConnectorNameIsOk(e.NewValue))
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        protected override void ConnectorUserNameChanged(IFeature sender, ConnectorUserNameChangedEventArgs e)
        {
            base.ConnectorUserNameChanged(sender, e);

            // An inner connector's new name is copied to its proxy. That triggers the proxy's own
            // rename events, which the partner-name comparison above lets through without
            // rechecking.
            if(InnerConnectors.Contains(e.Connector)) // A participant in the group has changed it's username.
            { 
                IConnector proxy;

                if (m_connectorAssociations.TryGetValue(e.Connector, out proxy))
                {
                    proxy.UserName = e.NewValue;

                    return;
                }
            }
            else
            { // must be a proxy connector
                IConnector inner;
                // A proxy's new name is copied to its inner partner only when the event was raised
                // by this group.
                if (sender == this && InnerConnectorProxies.Contains(e.Connector) && m_connectorAssociations.TryGetValue(e.Connector, out inner))
                {
                    inner.UserName = e.NewValue;
                }
            }
        }

        /// <summary>
        /// Callback of a gateway plug. An index with no entry is ignored without any error.
        /// </summary>
        private void ReceiveOuter1(Int32 index)
        {
            ISocket socket;

            if (m_indexedSockets.TryGetValue(index, out socket))
            {
                TriggerInwardFacingSocket(socket);
            }
        }

        /// <summary>
        /// Virtual so that a derived group can intercept or change how a signal is passed into the
        /// adapter.
        /// </summary>
        protected virtual void TriggerInwardFacingSocket(ISocket socket)
        {
            m_adapter.Trigger(socket);
        }

        private void ReceiveOuter2<T>(T data, Int32 index)
        {
            ISocket socket;

            if (m_indexedSockets.TryGetValue(index, out socket))
            {
                TriggerInwardFacingSocket<T>(socket, data);
            }
        }

        protected virtual void TriggerInwardFacingSocket<T>(ISocket socket, T data)
        {
            m_adapter.Trigger<T>(socket, data);
        }

        /// <summary>
        /// Callback of the inner plug of a gateway socket. It fires the matching socket on the
        /// group's outer API, and an unknown index is ignored.
        /// </summary>
        private void ReceiveInner1(Int32 index)
        {
            ISocket socket;

            if (m_indexedSockets.TryGetValue(index, out socket))
            {
                TriggerOutwardFacingSocket(socket);
            }
        }

        protected virtual void TriggerOutwardFacingSocket(ISocket socket)
        {
            TriggerSocket(socket);
        }

        private void ReceiveInner2<T>(T data, Int32 index)
        {
            ISocket socket;

            if (m_indexedSockets.TryGetValue(index, out socket))
            {
                TriggerOutwardFacingSocket<T>(socket, data);
            }
        }

        protected virtual void TriggerOutwardFacingSocket<T>(ISocket socket, T data)
        {
            TriggerSocket<T>(socket, data);
        }

        #endregion
        
        #region IConfigurableFeatureGroup Members

        #region Associate Lookup

        /// <summary>
        /// Returns null when the socket has no partner, or when the partner is not a plug.
        /// </summary>
        private IPlug GetAssociatedPlug(ISocket associate)
        {
            IConnector connector;

            if (!m_connectorAssociations.TryGetValue(associate, out connector))
            {
                return null;
            }

            return connector as IPlug;
        }

        /// <summary>
        /// Returns null when the plug has no partner, or when the partner is not a socket.
        /// </summary>
        private ISocket GetAssociatedSocket(IPlug associate)
        {
            IConnector connector;

            if (!m_connectorAssociations.TryGetValue(associate, out connector))
            {
                return null;
            }

            return connector as ISocket;
        }

        #endregion

        #region Include/exclude

        /// <summary>
        /// Puts previously excluded proxies back on the API and their partners back in the adapter.
        /// An empty array raises no events and returns true.
        /// </summary>
        public Boolean Include(IConnector[] connectors)
        {
            CheckCanConfigure();

            IPlug[] plugs = connectors.OfType<IPlug>().ToArray();

            Tuple<IPlug, ISocket>[] plugTuples = plugs.Select(p => new Tuple<IPlug, ISocket>(p, GetAssociatedSocket(p))).ToArray();

            ISocket[] sockets = connectors.OfType<ISocket>().ToArray();

            Tuple<ISocket, IPlug>[] socketTuples = sockets.Select(s => new Tuple<ISocket, IPlug>(s, GetAssociatedPlug(s))).ToArray();

            IPlug[] addedPlugs = socketTuples.Select(t => t.Item2).ToArray();

            ISocket[] addedSockets = plugTuples.Select(t => t.Item2).ToArray();

            // This fails if any element is a null or something other than a plug or socket, since
            // OfType drops those elements.
            Boolean canPerform = connectors.Length == plugs.Length + sockets.Length;

            // Intersect removes duplicates, so a repeated connector fails this check. For example,
            // [p1, p1] gives a count of 1 against a length of 2.
            canPerform = canPerform && m_excludedPlugs.Intersect(plugs).Count() == plugs.Length;

            canPerform = canPerform && m_excludedSockets.Intersect(sockets).Count() == sockets.Length;

            // Because of short-circuiting, the inward event is raised only if the outer change was
            // not cancelled.
            canPerform = canPerform && !RaiseApiChangingEventIfNecessary(plugs, sockets, true);

            canPerform = canPerform && !RaiseInwardFacingApiChangingIfNecessary(addedPlugs, addedSockets, true);

            if (canPerform)
            {
                foreach (var tuple in plugTuples)
                {
                    IPlug proxyPlug = tuple.Item1;

                    AddPlug(proxyPlug);

                    m_excludedPlugs.Remove(proxyPlug);

                    m_includedPlugs.Add(proxyPlug);

                    // The proxy itself is subscribed here, whereas gateway creation subscribes the
                    // inner partner.
                    Subscribe(proxyPlug);

                    m_adapter.Add(tuple.Item2);
                }

                foreach (var tuple in socketTuples)
                {
                    ISocket proxySocket = tuple.Item1;

                    AddSocket(proxySocket);

                    m_excludedSockets.Remove(proxySocket);

                    m_includedSockets.Add(proxySocket);

                    Subscribe(proxySocket);

                    m_adapter.Add(tuple.Item2);
                }

                RaiseApiChangedEventIfNecessary(plugs, sockets, true);

                RaiseInwardFacingApiChangedIfNecessary(addedPlugs, addedSockets, true);
            }

            return canPerform;
        }

        /// <summary>
        /// Takes included proxies off the API and their partners out of the adapter, after the same
        /// validation and cancellable events that Include uses.
        /// </summary>
        public Boolean Exclude(IConnector[] connectors)
        {
            CheckCanConfigure();

            IPlug[] plugs = connectors.OfType<IPlug>().ToArray();

            Tuple<IPlug, ISocket>[] plugTuples = plugs.Select(p => new Tuple<IPlug, ISocket>(p, GetAssociatedSocket(p))).ToArray();

            ISocket[] sockets = connectors.OfType<ISocket>().ToArray();

            Tuple<ISocket, IPlug>[] socketTuples = sockets.Select(s => new Tuple<ISocket, IPlug>(s, GetAssociatedPlug(s))).ToArray();

            IPlug[] removedPlugs = socketTuples.Select(t => t.Item2).ToArray();

            ISocket[] removedSockets = plugTuples.Select(t => t.Item2).ToArray();
            
            Boolean canPerform = connectors.Length == plugs.Length + sockets.Length;

            // Every plug and socket must currently be included. Duplicates fail here for the same
            // reason as in Include.
            canPerform = canPerform && AllPlugsAvailableForExclusion(plugs) && AllSocketsAvailableForExclusion(sockets);

            canPerform = canPerform && !RaiseApiChangingEventIfNecessary(plugs, sockets, false);

            canPerform = canPerform && !RaiseInwardFacingApiChangingIfNecessary(removedPlugs, removedSockets, false);

            if (canPerform)
            {
                foreach (var tuple in plugTuples)
                {
                    IPlug proxyPlug = tuple.Item1;

                    Remove(proxyPlug);

                    m_includedPlugs.Remove(proxyPlug);

                    m_excludedPlugs.Add(proxyPlug);

                    Unsubscribe(proxyPlug);

                    m_adapter.Remove(tuple.Item2);
                }

                foreach (var tuple in socketTuples)
                {
                    ISocket proxySocket = tuple.Item1;

                    Remove(proxySocket);

                    m_includedSockets.Remove(proxySocket);

                    m_excludedSockets.Add(proxySocket);

                    Unsubscribe(proxySocket);

                    m_adapter.Remove(tuple.Item2);
                }

                RaiseApiChangedEventIfNecessary(plugs, sockets, false);

                RaiseInwardFacingApiChangedIfNecessary(removedPlugs, removedSockets, false);
            }

            return canPerform;
        }

        /// <summary>
        /// Returns the partner only for a connector that is currently among GetConnectors().
        /// Anything else, including an inner connector, gives null.
        /// </summary>
        public virtual IConnector GetUnderlyingConnector(IConnector proxy)
        {
            if (this.GetConnectors().Contains(proxy))
            { // proxy is one of ours

                IConnector inner;

                if (!m_connectorAssociations.TryGetValue(proxy, out inner))
                {
                    return null;
                }

                return inner;
            }

            return null;
        }

        /// <summary>
        /// Returns the partner only if that partner is currently among GetConnectors(). Otherwise,
        /// or when there is no partner, it returns null.
        /// </summary>
        public virtual IConnector GetProxyConnector(IConnector inner)
        {
            IConnector proxy;

            if (m_connectorAssociations.TryGetValue(inner, out proxy))
            {
                if (this.GetConnectors().Contains(proxy))
                {
                    return proxy;
                }

                return null;
            }

            return null;
        }

        private Boolean AllPlugsAvailableForExclusion(IPlug[] plugs)
        {
            // Intersect removes duplicates, so the counts match only when the plugs are distinct
            // and all of them are included.
            return m_includedPlugs.Intersect(plugs).Count() == plugs.Length;
        }

        private Boolean AllSocketsAvailableForExclusion(ISocket[] sockets)
        {
            return m_includedSockets.Intersect(sockets).Count() == sockets.Length;
        }

        #endregion

        #region Getters

        [Browsable(false)]
        public IPlug[] InnerPlugs
        {
            // Partners of the included sockets. The indexer throws if one has no association, and
            // each call builds a new array.
            get { return m_includedSockets.Select(s => m_connectorAssociations[s]).Cast<IPlug>().ToArray(); }
        }

        [Browsable(false)]
        public IPlug[] InnerSocketProxies
        {
            // Returns a copy, so callers cannot change the included list through it.
            get { return m_includedPlugs.ToArray(); }
        }

        [Browsable(false)]
        public ISocket[] InnerSockets
        {
            // Partners of the included plugs, built as a new array on each call.
            get { return m_includedPlugs.Select(p => m_connectorAssociations[p]).Cast<ISocket>().ToArray(); }
        }

        [Browsable(false)]
        public ISocket[] InnerPlugProxies
        {
            get { return m_includedSockets.ToArray(); }
        }

        [Browsable(false)]
        public IConnector[] InnerConnectors
        {
            // Inner plugs come first, followed by inner sockets.
            get { return InnerPlugs.Cast<IConnector>().Concat(InnerSockets).ToArray(); }
        }

        [Browsable(false)]
        public IConnector[] InnerConnectorProxies
        {
            // Proxy plugs come first, followed by proxy sockets.
            get { return InnerSocketProxies.Cast<IConnector>().Concat(InnerPlugProxies).ToArray(); }
        }

        #endregion
        #region Events

        /// <summary>
        /// Returns whether a handler cancelled the change. When there is nothing to change, no
        /// event is raised and it returns false.
        /// </summary>
        protected Boolean RaiseApiChangingEventIfNecessary(IPlug[] plugs, ISocket[] sockets, Boolean additiveChange)
        {
            ApiChangingEventArgs e = new ApiChangingEventArgs(sockets, plugs, additiveChange);

            RaiseApiChangingEventIfNecessary(e);

            return e.Cancel;
        }

        /// <summary>
        /// The event is raised only if at least one list in the arguments is non-empty.
        /// </summary>
        protected void RaiseApiChangingEventIfNecessary(ApiChangingEventArgs e)
        {
            if (e.PlugsToBeAdded.Length > 0 || e.SocketsToBeAdded.Length > 0 ||
                e.PlugsToBeRemoved.Length > 0 || e.SocketsToBeRemoved.Length > 0)
            {
                OnApiChanging(e);
            }
        }

        protected void RaiseApiChangedEventIfNecessary(IPlug[] plugs, ISocket[] sockets, Boolean additiveChange)
        {
            ApiChangedEventArgs e = new ApiChangedEventArgs(sockets, plugs, additiveChange);

            RaiseApiChangedEventIfNecessary(e);
        }

        /// <summary>
        /// The event is raised only if at least one list in the arguments is non-empty.
        /// </summary>
        protected void RaiseApiChangedEventIfNecessary(ApiChangedEventArgs e)
        {
            if (e.AddedPlugs.Length > 0 || e.AddedSockets.Length > 0 ||
                e.RemovedPlugs.Length > 0 || e.RemovedSockets.Length > 0)
            {
                OnApiChanged(e);
            }
        }

        protected Boolean RaiseInwardFacingApiChangingIfNecessary(IPlug[] plugs, ISocket[] sockets, Boolean additiveChange)
        {
            ApiChangingEventArgs e = new ApiChangingEventArgs(sockets, plugs, additiveChange);

            RaiseInwardFacingApiChangingIfNecessary(e);

            return e.Cancel;
        }

        /// <summary>
        /// The event is raised only if at least one list in the arguments is non-empty.
        /// </summary>
        protected void RaiseInwardFacingApiChangingIfNecessary(ApiChangingEventArgs e)
        {
            if (e.PlugsToBeAdded.Length > 0 || e.SocketsToBeAdded.Length > 0 ||
                e.PlugsToBeRemoved.Length > 0 || e.SocketsToBeRemoved.Length > 0)
            {
                OnInwardFacingApiChanging(e);
            }
        }

        protected void RaiseInwardFacingApiChangedIfNecessary(IPlug[] plugs, ISocket[] sockets, Boolean additiveChange)
        {
            ApiChangedEventArgs e = new ApiChangedEventArgs(sockets, plugs, additiveChange);

            RaiseInwardFacingApiChangedIfNecessary(e);
        }

        /// <summary>
        /// The event is raised only if at least one list in the arguments is non-empty.
        /// </summary>
        protected void RaiseInwardFacingApiChangedIfNecessary(ApiChangedEventArgs e)
        {
            if (e.AddedPlugs.Length > 0 || e.AddedSockets.Length > 0 ||
                e.RemovedPlugs.Length > 0 || e.RemovedSockets.Length > 0)
            {
                OnInwardFacingApiChanged(e);
            }
        }

        /// <summary>
        /// Reports a single added inward-facing plug, always as an additive change.
        /// </summary>
        private void OnInwardFacingApiChanged(IPlug plug)
        {
            ApiChangedEventArgs e = new ApiChangedEventArgs(null, new IPlug[] { plug }, true);

            OnInwardFacingApiChanged(e);
        }

        /// <summary>
        /// Reports a single added inward-facing socket, always as an additive change.
        /// </summary>
        private void OnInwardFacingApiChanged(ISocket socket)
        {
            ApiChangedEventArgs e = new ApiChangedEventArgs(new ISocket[] { socket }, null, true);

            OnInwardFacingApiChanged(e);
        }

        #region IConfigurableFeatureGroup Custom Events 

        /// <summary>
        /// Virtual so that subclasses can react to the event, or suppress it, before it reaches
        /// subscribers.
        /// </summary>
        protected virtual void OnInwardFacingApiChanging(ApiChangingEventArgs e)
        {
            RaiseEvent(ConfigurableGroupEvent.InwardFacingApiChanging, e);
        }

        protected virtual void OnInwardFacingApiChanged(ApiChangedEventArgs e)
        {
            RaiseEvent(ConfigurableGroupEvent.InwardFacingApiChanged, e);
        }

        #endregion

        #region IKeyedEventPublisher members

        /// <summary>
        /// Built with every ConfigurableGroupEvent value, so SupportsEvent is true for each value
        /// of that enum.
        /// </summary>
        readonly KeyedEventPublisher<ConfigurableGroupEvent> m_configurableGroupEventPublisher =
                new KeyedEventPublisher<ConfigurableGroupEvent>((ConfigurableGroupEvent[])Enum.GetValues(typeof(ConfigurableGroupEvent)));

        private void RaiseEvent(ConfigurableGroupEvent eventKey, EventArgs e)
        {
            m_configurableGroupEventPublisher.Fire(eventKey, this, e);
        }

        /// <summary>
        /// Public keyed subscription for group events. This is separate from the private Subscribe,
        /// which watches connector names.
        /// </summary>
        public void Subscribe(ConfigurableGroupEvent eventKey, IKeyedEventSubscriber<ConfigurableGroupEvent> subscriber)
        {
            m_configurableGroupEventPublisher.Subscribe(eventKey, subscriber);
        }

        public void Unsubscribe(ConfigurableGroupEvent eventKey, IKeyedEventSubscriber<ConfigurableGroupEvent> subscriber)
        {
            m_configurableGroupEventPublisher.Unsubscribe(eventKey, subscriber);
        }

        public Boolean SupportsEvent(ConfigurableGroupEvent eventKey)
        {
            return m_configurableGroupEventPublisher.SupportsEvent(eventKey);
        }

        #endregion

        #endregion
        #region Hierarchy

        /// <summary>
        /// Inner connectors are reported only for contained elements, and only for proxies that are
        /// currently included.
        /// </summary>
        protected override void GetHierarchicalComponents(List<IHierarchicalComponent> components, bool includeEmbeddedElements, bool includeContainedElements)
        {
            base.GetHierarchicalComponents(components, includeEmbeddedElements, includeContainedElements);

            if (includeContainedElements)
            {
                foreach (var c in InnerConnectors)
                {
                    components.Add(c);
                }
            }
        }

        #endregion
        #region Trigger Adapter

        [Browsable(false)]
        public ISocket Input
        {
            // Stored on the adapter. ConnectorUserNameChanging also checks renames of this
            // connector against the adapter.
            get { return this.m_adapter.EntryPoint; }
            protected set { this.m_adapter.EntryPoint = value; }
        }

        [Browsable(false)]
        public IPlug Output
        {
            get { return this.m_adapter.ExitPoint; }
            protected set { this.m_adapter.ExitPoint = value; }
        }

        /// <summary>
        /// Fires the adapter's entry point.
        /// </summary>
        protected void TriggerInput()
        {
            m_adapter.TriggerEntryPoint();
        }

        protected void TriggerInput<T>(T data)
        {
            m_adapter.TriggerEntryPoint<T>(data);
        }

        #endregion
        #endregion
    }
}
