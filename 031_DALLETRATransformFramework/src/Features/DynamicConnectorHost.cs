/*
 * Lets a derived connector host replace its dynamic input plugs and output sockets at run time
 * from lists of name and type descriptions. ChangeConnectorProfile matches each requested
 * description against the connectors already in use and keeps the matches. It fetches cached
 * connectors or builds new ones for the rest, asks an ApiChangeController to apply the additions
 * and removals, and then reorders the current arrays to the request if every change took effect.
 * Each plug gets a running index that is passed with the abstract ReceiveSignalInput and
 * ReceiveDataInput handlers, so the subclass can tell which plug fired. The name and type caches
 * are not serialised directly: serialisation hooks copy them to arrays and rebuild them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
    [Serializable]
    public abstract class DynamicConnectorHost : ConnectorHost
    {
        /// <summary>
        /// Describes a requested connector as a name plus an optional data type; a null type means
        /// a signal connector with no payload. Instances are keys of the plug and socket caches, so
        /// equality and hashing use both the name (case-sensitive) and the type. Name is rewritten
        /// during a profile change to the final connector name.
        /// </summary>
        [Serializable]
        protected sealed class ConnectorInfo
        {
            private string m_name;
            private readonly Type m_dataType;

            public ConnectorInfo(string name)
                : this(name, null)
            {
            }

            public ConnectorInfo(string name, Type dataType)
            {
                m_name = name;
                m_dataType = dataType;
            }

            public string Name
            {
                get { return m_name; }
                internal set { m_name = value; }
            }

            public Type DataType
            {
                get { return m_dataType; }
            }

            public override bool Equals(object obj)
            {
                ConnectorInfo other = obj as ConnectorInfo;
                if (other == null)
                    return false;
                return other.Name == Name && other.DataType == DataType;
            }

            public override int GetHashCode()
            {
                return HashCodeHelper.GetHashCode(Name, DataType);
            }
        }

        /// <summary>
        /// Pairs a plug with the index it was created with. A default IndexedPlug has a null plug,
        /// which Order treats as an empty slot, so the constructor rejects a null plug.
        /// </summary>
        [Serializable]
        protected struct IndexedPlug
        {
            private IPlug m_plug;
            private int m_index;

            public IndexedPlug(IPlug plug, int index)
            {
                ArgumentValidator.CheckForNullReference(plug, "plug");
                m_plug = plug;
                m_index = index;
            }

            public IPlug Plug
            {
                get { return m_plug; }
            }

            public int Index
            {
                get { return m_index; }
            }
        }

        /// <summary>
        /// Compares connector names ignoring case, so "Input" and "input" count as one name when
        /// checking uniqueness and when matching requests to existing connectors.
        /// </summary>
        private sealed class ConnectorNameComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase) == 0;
            }

            public int GetHashCode(string obj)
            {
                // Lower-casing makes names that differ only by case hash alike, as Equals
                // requires.
                obj = obj.ToLower();
                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Wraps a socket so callers can send through it without knowing its payload type; Create
        /// picks the concrete handler from the socket's DataType.
        /// </summary>
        [Serializable]
        protected abstract class SocketHandler
        {
            private readonly ISocket m_socket;

            public abstract bool TriggerSocket();
            public abstract bool TriggerSocket(object value);

            public static SocketHandler Create(ISocket socket)
            {
                Type dataType = socket.DataType;
                if(dataType == null)
                {
                    return new SignalSocketHandler(socket);
                }

                // For a socket typed int, this builds DataSocketHandler<int> and passes the socket
                // to its constructor.
                Type handlerType = typeof(DataSocketHandler<>).MakeGenericType(dataType);
                return (SocketHandler) Activator.CreateInstance(handlerType, socket);
            }

            protected SocketHandler(ISocket socket)
            {
                m_socket = socket;
            }

            public ISocket Socket
            {
                get { return m_socket; }
            }
        }

        [Serializable]
        private sealed class SignalSocketHandler : SocketHandler
        {
            public SignalSocketHandler(ISocket socket)
                : base(socket)
            {
            }

            public override bool TriggerSocket()
            {
                // Returns false instead of sending when the socket is not an ISignalSocket.
                var typedSocket = Socket as ISignalSocket;
                bool canTriggerSocket = typedSocket != null;
                if(canTriggerSocket)
                {
                    typedSocket.Send();
                }
                return canTriggerSocket;
            }

            public override bool TriggerSocket(object value)
            {
                // Signal sockets don't have a value.
                throw new NotSupportedException();
            }
        }

        [Serializable]
        private sealed class DataSocketHandler<T> : SocketHandler
        {
            public DataSocketHandler(ISocket socket)
                : base(socket)
            {
            }

            public override bool TriggerSocket()
            {
                // Data sockets require a value.
                throw new NotSupportedException();
            }

            public override bool TriggerSocket(object value)
            {
                // Returns false when the socket does not implement IDataSocket<T> for this
                // handler's T; otherwise the value is cast to T, so a value of another type makes
                // the cast throw.
                var typedSocket = Socket as IDataSocket<T>;
                bool canTriggerSocket = typedSocket != null;
                if(canTriggerSocket)
                {
                    typedSocket.Send((T) value);
                }
                return canTriggerSocket;
            }
        }

        /// <summary>
        /// Resolved once by name so that CreateIndexedPlug can close the generic
        /// CreateIndexedDataPlug over a type known only at run time.
        /// </summary>
        private static readonly MethodInfo s_createPlugInfoMethod =
            typeof (DynamicConnectorHost).GetMethod("CreateIndexedDataPlug", BindingFlags.Instance | BindingFlags.NonPublic);
            
        /// <summary>
        /// Connectors currently exposed, in the order of the last fully applied profile; both
        /// arrays start empty and are serialised with the host.
        /// </summary>
        private IndexedPlug[] m_currentIndexedPlugs = new IndexedPlug[0];
        private SocketHandler[] m_currentSocketHandlers = new SocketHandler[0];

        /// <summary>
        /// Fetched plugs and sockets keyed by name and type, so a connector removed and later
        /// requested again gets the same object and plug index back.
        /// </summary>
        [NonSerialized]
        private Dictionary<ConnectorInfo, IndexedPlug> m_plugs = new Dictionary<ConnectorInfo, IndexedPlug>();

        [NonSerialized]
        private Dictionary<ConnectorInfo, SocketHandler> m_sockets = new Dictionary<ConnectorInfo, SocketHandler>();

        /// <summary>
        /// Snapshots of the two caches, set only from OnSerializing until OnSerialized or
        /// deserialisation clears them.
        /// </summary>
        private KeyValuePair<ConnectorInfo, IndexedPlug>[] m_persistedPlugData;
        private KeyValuePair<ConnectorInfo, SocketHandler>[] m_persistedSocketData;

        /// <summary>
        /// Next plug index to hand out; it is incremented for each created plug and serialised, so
        /// indexes keep rising across a save and reload.
        /// </summary>
        private int m_plugIndex;

        protected DynamicConnectorHost()
        {
        }

        protected DynamicConnectorHost(string name) : base(name)
        {
        }

        #region Serialisation

        [OnSerializing]
        // ReSharper disable UnusedMember.Local
        private void OnSerializing(StreamingContext context)
        // ReSharper restore UnusedMember.Local
        {
            IPlug[] plugs = GetPlugs();
            // Only cache entries whose connector is still attached to the host are persisted;
            // entries for connectors removed earlier are dropped.
            m_persistedPlugData = m_plugs.Where(kvp => plugs.Contains(kvp.Value.Plug)).ToArray();

            ISocket[] sockets = GetSockets();
            m_persistedSocketData = m_sockets.Where(kvp => sockets.Contains(kvp.Value.Socket)).ToArray();
        }

        [OnSerialized]
        // ReSharper disable UnusedMember.Local
        private void OnSerialized(StreamingContext context)
        // ReSharper restore UnusedMember.Local
        {
            // Releases the snapshot once it has been written, so the live object does not keep
            // holding it.
            ClearSerialisationData();
        }

        protected override void OnInstanceDeserialization(StreamingContext context)
        {
            base.OnInstanceDeserialization(context);
            // Rebuilds the caches from the snapshots restored with the other fields.
            m_plugs = m_persistedPlugData.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            m_sockets = m_persistedSocketData.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            ClearSerialisationData();
        }

        private void ClearSerialisationData()
        {
            m_persistedPlugData = null;
            m_persistedSocketData = null;
        }

        #endregion

        /// <summary>
        /// Applies a requested set of plugs and sockets and returns true only when the host
        /// afterwards holds every new connector and none of the removed ones. Null arrays mean no
        /// connectors, so all current ones are removed. Duplicate names, ignoring case, throw
        /// ArgumentException before anything changes. The ConnectorInfo objects passed in are
        /// renamed in place to the final connector names.
        /// </summary>
        protected bool ChangeConnectorProfile(ConnectorInfo[] plugData, ConnectorInfo[] socketData)
        {
            plugData = plugData ?? new ConnectorInfo[0];
            socketData = socketData ?? new ConnectorInfo[0];

            CheckUniqueNames(plugData);
            CheckUniqueNames(socketData);

            ConnectorInfo[] newPlugData;
            int[] newPlugIndexes;
            // Splits the request into existing plugs kept as they are and new descriptions,
            // recording each new description's position in the request for later ordering.
            IPlug[] plugsRetained = GetPlugsToKeep(plugData, out newPlugData, out newPlugIndexes);
            // Any current plug not matched by name and type is removed, so a plug whose type
            // changes under the same name is removed and a new one is requested.
            IPlug[] plugsRemoved = CurrentIndexedPlugs.Select(ip => ip.Plug).Except(plugsRetained).ToArray();

            ConnectorInfo[] newSocketData;
            int[] newSocketIndexes;
            ISocket[] socketsRetained = GetSocketsToKeep(socketData, out newSocketData, out newSocketIndexes);
            ISocket[] socketsRemoved = CurrentSocketHandlers.Select(sh => sh.Socket).Except(socketsRetained).ToArray();

            IPlug[] newPlugs;
            ISocket[] newSockets;
            IndexedPlug[] newIndexedPlugs;
            SocketHandler[] newSocketHandlers;
            // Plug names come first, then socket names; ModifyNames relies on this order when it
            // hands the unique names back.
            string[] newConnectorNames = newPlugData.Concat(newSocketData).Select(i => i.Name).ToArray();

            if(newConnectorNames.Any())
            {
                var namesToAvoid = GetNames(plugsRemoved, socketsRemoved);
                var uniqueNames = GetUniqueConnectorNames(newConnectorNames, null, namesToAvoid);

                ModifyNames(newPlugData, newSocketData, uniqueNames);

                // New descriptions are renamed before the lookup, so the cache keys use the final
                // names.
                FetchConnectors(newPlugData, newSocketData, out newIndexedPlugs, out newSocketHandlers);
                newPlugs = newIndexedPlugs.Select(p => p.Plug).ToArray();
                newSockets = newSocketHandlers.Select(h => h.Socket).ToArray();
            }
            else
            {
                newPlugs = new IPlug[0];
                newSockets = new ISocket[0];
                newIndexedPlugs = new IndexedPlug[0];
                newSocketHandlers = new SocketHandler[0];
            }

            var changeController = new ApiChangeController(this);

            // What actually changed is read back afterwards from GetPlugs and GetSockets rather
            // than assumed.
            changeController.ChangeApi(plugsRemoved, socketsRemoved, newPlugs, newSockets, true);

            var currentPlugs = GetPlugs();
            var currentSockets = GetSockets();
            // Appends the new connectors and drops any the host does not now hold, so the arrays
            // reflect a partial change too, though without reordering.
            m_currentIndexedPlugs = m_currentIndexedPlugs.Concat(newIndexedPlugs).Where(ip => currentPlugs.Contains(ip.Plug)).ToArray();
            m_currentSocketHandlers = m_currentSocketHandlers.Concat(newSocketHandlers).Where(sh => currentSockets.Contains(sh.Socket)).ToArray();

            // Example: removing plug A and adding plug X succeeds only if A is gone and X is
            // present; if X was not added, Count is 0 against Length 1 and the method returns
            // false.
            bool updateCache = !currentPlugs.Intersect(plugsRemoved).Any()
                               && !currentSockets.Intersect(socketsRemoved).Any()
                               && currentPlugs.Intersect(newPlugs).Count() == newPlugs.Length
                               && currentSockets.Intersect(newSockets).Count() == newSockets.Length;

            if(updateCache)
            {
                // Only after a full change does the array length match the request, which Order
                // needs so that every new index falls inside its output.
                m_currentIndexedPlugs = Order(m_currentIndexedPlugs, newIndexedPlugs, newPlugIndexes);
                m_currentSocketHandlers = Order(m_currentSocketHandlers, newSocketHandlers, newSocketIndexes);
            }

            return updateCache;
        }

        /// <summary>
        /// Puts each new item at its index in the request, then fills the remaining slots left to
        /// right with the other items in their existing order. Example: allItems [A, B, X] with X
        /// new at index 1 gives [A, X, B]. Retained items keep their earlier relative order even if
        /// the request lists them differently. A slot counts as empty when it equals default(T),
        /// which is a null plug for IndexedPlug and null for SocketHandler.
        /// </summary>
        private static T[] Order<T>(T[] allItems, T[] newItems, int[] newIndexes)
        {
            var afterAdd = new T[allItems.Length];
            for(int i = 0; i < newIndexes.Length; i++)
            {
                int newIndex = newIndexes[i];
                afterAdd[newIndex] = newItems[i];
            }

            IEnumerable<T> existing = allItems.Except(newItems);
            int j = 0;
            foreach(T item in existing)
            {
                while(!Equals(afterAdd[j], default(T)))
                {
                    j++;
                }
                afterAdd[j] = item;
            }
            return afterAdd;
        }

        private static void CheckUniqueNames(ConnectorInfo[] infos)
        {
            var connectorNameComparer = new ConnectorNameComparer();
            // Example: the names "Out" and "out" collapse to one distinct name, so the count 1
            // differs from the length 2 and the call throws.
            int uniqueNames = infos.Select(ci => ci.Name).Distinct(connectorNameComparer).Count();
            if(uniqueNames != infos.Length)
            {
                throw new ArgumentException("All supplied connector names must be unique.");
            }
        }

        /// <summary>
        /// For each requested plug, looks for a current plug with the same name ignoring case and
        /// the identical data type. A match is kept, and the request takes the existing plug's
        /// exact spelling; otherwise the request and its position go to the new lists. Example:
        /// with a current int plug "Value", the request ["value" int, "Flag" signal] keeps Value,
        /// renames the first entry to "Value", and returns Flag as new at index 1.
        /// </summary>
        private IPlug[] GetPlugsToKeep(ConnectorInfo[] plugData, out ConnectorInfo[] newPlugData, out int[] newPlugIndexes)
        {
            var connectorNameComparer = new ConnectorNameComparer();
            IPlug[] plugs = CurrentIndexedPlugs.Select(ip => ip.Plug).ToArray();
            var retainedPlugs = new List<IPlug>();
            var newData = new List<ConnectorInfo>();
            var indexes = new List<int>();
            for(int i = 0; i < plugData.Length; i++)
            {
                ConnectorInfo info = plugData[i];
                IPlug cached = plugs.FirstOrDefault(p => connectorNameComparer.Equals(p.Name, info.Name) && p.DataType == info.DataType);
                if(cached == null)
                {
                    newData.Add(info);
                    indexes.Add(i);
                }
                else
                {
                    retainedPlugs.Add(cached);
                    info.Name = cached.Name;
                }
            }
            newPlugData = newData.ToArray();
            newPlugIndexes = indexes.ToArray();
            return retainedPlugs.ToArray();
        }

        /// <summary>
        /// Uses the same matching as GetPlugsToKeep, applied to the current sockets.
        /// </summary>
        private ISocket[] GetSocketsToKeep(ConnectorInfo[] socketData, out ConnectorInfo[] newSocketData, out int[] newSocketIndexes)
        {

            var connectorNameComparer = new ConnectorNameComparer();
            ISocket[] sockets = CurrentSocketHandlers.Select(sh => sh.Socket).ToArray();
            var retainedSockets = new List<ISocket>();
            var newData = new List<ConnectorInfo>();
            var indexes = new List<int>();
            for(int i = 0; i < socketData.Length; i++)
            {
                ConnectorInfo info = socketData[i];
                ISocket cached = sockets.FirstOrDefault(p => connectorNameComparer.Equals(p.Name, info.Name) && p.DataType == info.DataType);
                if(cached == null)
                {
                    newData.Add(info);
                    indexes.Add(i);
                }
                else
                {
                    retainedSockets.Add(cached);
                    info.Name = cached.Name;
                }
            }
            newSocketData = newData.ToArray();
            newSocketIndexes = indexes.ToArray();
            return retainedSockets.ToArray();
        }

        /// <summary>
        /// Current dynamic plugs with their handler indexes, in profile order.
        /// </summary>
        protected IndexedPlug[] CurrentIndexedPlugs
        {
            get { return m_currentIndexedPlugs; }
        }

        [Browsable(false)]
        public IPlug[] DynamicPlugs
        {
            get { return CurrentIndexedPlugs.Select(p => p.Plug).ToArray(); }
        }

        protected SocketHandler[] CurrentSocketHandlers
        {
            get { return m_currentSocketHandlers; }
        }

        [Browsable(false)]
        public ISocket[] DynamicSockets
        {
            get { return CurrentSocketHandlers.Select(h => h.Socket).ToArray(); }
        }

        /// <summary>
        /// Requires newNames to hold one name for each plug description followed by one for each
        /// socket description; a shorter array throws IndexOutOfRangeException.
        /// </summary>
        private static void ModifyNames(ConnectorInfo[] plugData, ConnectorInfo[] socketData, string[] newNames)
        {
            int modifiedIndex = 0;
            for(int i = 0; i < plugData.Length; i++)
            {
                plugData[i].Name = newNames[modifiedIndex++];
            }
            for(int j = 0; j < socketData.Length; j++)
            {
                socketData[j].Name = newNames[modifiedIndex++];
            }
        }

        /// <summary>
        /// The outputs are parallel to plugData and socketData, one fetched or created connector
        /// per description.
        /// </summary>
        private void FetchConnectors(ConnectorInfo[] plugData, ConnectorInfo[] socketData, out IndexedPlug[] newPlugs, out SocketHandler[] newSockets)
        {
            int nPlugs = plugData.Length;
            newPlugs = new IndexedPlug[nPlugs];
            for(int i = 0; i < nPlugs; i++)
            {
                newPlugs[i] = FetchPlug(plugData[i]);
            }

            int nSockets = socketData.Length;
            newSockets = new SocketHandler[nSockets];
            for(int i = 0; i < nSockets; i++)
            {
                newSockets[i] = FetchSocket(socketData[i]);
            }
        }

        private IndexedPlug FetchPlug(ConnectorInfo ci)
        {
            IndexedPlug ip;
            // The same name and type hits the cache, so the earlier plug comes back with its
            // original index rather than a new one.
            if(!m_plugs.TryGetValue(ci, out ip))
            {
                ip = CreateIndexedPlug(ci);
                m_plugs[ci] = ip;
            }
            return ip;
        }

        private IndexedPlug CreateIndexedPlug(ConnectorInfo info)
        {
            IPlug plug;
            // Indexes come from the running counter, not from the plug's position, so they stay
            // fixed however the profile is reordered.
            int index = m_plugIndex++;
            if(info.DataType == null)
            {
                // The index goes to CreatePlug together with ReceiveSignalInput so that the
                // subclass can identify this plug.
                plug = CreatePlug(info.Name, new GenericEventHandler<int>(ReceiveSignalInput), index);
            }
            else
            {
                // Closes CreateIndexedDataPlug over the data type and invokes it on this instance;
                // for a string type this runs CreateIndexedDataPlug<string>(name, index).
                MethodInfo genericCreateMethod = s_createPlugInfoMethod.MakeGenericMethod(info.DataType);
                plug = (IPlug) genericCreateMethod.Invoke(this, new object[] {info.Name, index});
            }
            return new IndexedPlug(plug, index);
        }

        private IPlug CreateIndexedDataPlug<TData>(string name, int index)
        {
            return CreatePlug<TData>(name, new GenericEventHandler<TData, int>(ReceiveDataInput), index);
        }

        /// <summary>
        /// Implemented by subclasses to react to input on the plug created with the given index.
        /// </summary>
        protected abstract void ReceiveSignalInput(int index);
        protected abstract void ReceiveDataInput<TData>(TData data, int index);

        private SocketHandler FetchSocket(ConnectorInfo ci)
        {
            SocketHandler sh;
            // Mirrors FetchPlug: a socket with the same name and type is reused from the cache.
            if(!m_sockets.TryGetValue(ci, out sh))
            {
                sh = CreateSocketHandler(ci);
                m_sockets[ci] = sh;
            }
            return sh;
        }

        private SocketHandler CreateSocketHandler(ConnectorInfo ci)
        {
            string name = ci.Name;
            Type dataType = ci.DataType;
            ISocket socket;
            // A null data type gives a signal socket; otherwise the socket is typed, and
            // SocketHandler.Create below picks the matching handler.
            if(dataType == null)
            {
                socket = CreateSocket(name);
            }
            else
            {
                socket = CreateSocket(dataType, name, name);
            }
            SocketHandler sh = SocketHandler.Create(socket);
            return sh;
        }

        /// <summary>
        /// Plug names followed by socket names.
        /// </summary>
        private static string[] GetNames(IPlug[] plugs, ISocket[] sockets)
        {
            return plugs.Select(p => p.Name).Concat(sockets.Select(s => s.Name)).ToArray();
        }
    }
}
