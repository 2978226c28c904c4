/*
 * Hosts a feature's connectors: ordered lists of output sockets and input plugs, a name index for
 * the sockets, name uniqueness rules, and an optional built-in Enable plug and Error socket. Plugs
 * are built through a FeatureInputFacade that Instantiate seeds with the determinants and
 * intercepts subclasses supply, while sockets come from the connector factory; each add and remove
 * runs under SyncLock, checks names, wires event subscriptions and registers with the sequencing
 * manager. API changes raise a cancellable ApiChanging and then ApiChanged, after which plugs and
 * sockets are reordered by the sequencing manager. User-name changes on hosted connectors arrive
 * as keyed events and are vetoed when they clash with another connector. Errors are logged,
 * optionally sent out of the Error socket, and thrown as TransformException, and the serialization
 * hooks rebuild subscriptions and include flags and feed the sequencing manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// Abstract base for features that expose sockets and plugs; the two
    /// FeatureConnectorDescription attributes describe the built-in Error and Enable connectors by
    /// resource key, matching the names held in the static fields below.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("Error", typeof(TextResources), "FCD_ConnectorHost_Error")]
    [FeatureConnectorDescription("Enable", typeof(TextResources), "FCD_ConnectorHost_Enable")]
    public abstract class ConnectorHost : Feature, ISocketHost, IKeyedEventSubscriber<ConnectorEvent>
    {
        /// <summary>
        /// Name of the built-in plug whose bool input drives Enable; it is also a restricted name,
        /// so ordinary AddPlug calls cannot reuse it.
        /// </summary>
        private static readonly string s_enablePlugName = "Enable";
        /// <summary>
        /// Name of the built-in socket that carries IError values out when Throw is asked to
        /// trigger it; also restricted for ordinary adds.
        /// </summary>
        private static readonly string s_errorSocketName = "Error";

        /// <summary>
        /// Reflection handle to the private generic CreateDataSocketProxy, looked up once so
        /// CreateSocket(Type, ...) can close it over a data type known only at run time.
        /// </summary>
        private static readonly MethodInfo s_createDataSocketProxyMethod =
            typeof (ConnectorHost).GetMethod("CreateDataSocketProxy", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// Hosted sockets in display order; Move and the reorder passes change their positions, and
        /// all access goes through SyncLock.
        /// </summary>
        [StateSignature(true)] private readonly List<ISocket> m_sockets = new List<ISocket>();
        [StateSignature(true)] private readonly List<IPlug> m_plugs = new List<IPlug>();

        /// <summary>
        /// Kept even after the plug is removed by the toggle, so a later re-include reuses the same
        /// instance and serialization still sees it.
        /// </summary>
        private IPlug m_enablePlug;
        /// <summary>
        /// Not serialized; OnDeserialized works it out again from whether m_enablePlug is still
        /// among the hosted plugs.
        /// </summary>
        [NonSerialized] private bool m_includeEnablePlug;

        /// <summary>
        /// Same pattern as the Enable plug: the instance survives removal and is reused when the
        /// socket is included again.
        /// </summary>
        private ISocket m_errorSocket;
        [NonSerialized] private bool m_includeErrorSocket;

        /// <summary>
        /// Builds every plug this host creates; it holds the determinants and intercepts registered
        /// in Instantiate and applies the inclusion or exclusion lists passed per plug.
        /// </summary>
        private readonly FeatureInputFacade m_facade = new FeatureInputFacade();
        /// <summary>
        /// Every added socket and plug is registered here; it is fed all connectors on
        /// serialization and supplies the target indexes used when reordering after an API change.
        /// </summary>
        private readonly ConnectorSequencingManager m_sequencingManager = new ConnectorSequencingManager();

        /// <summary>
        /// Lazily built index of sockets by Name, not serialized; it is rebuilt from m_sockets on
        /// first use, and volatile supports the double-checked creation in
        /// GetNamedSocketDictionary.
        /// </summary>
        [NonSerialized]
        private volatile Dictionary<string, ISocket> m_namedSockets;

        protected ConnectorHost()
        {
        }

        protected ConnectorHost(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Setup order matters: determinants and intercepts are registered with the facade before
        /// any plug is created through it, the include flags are applied next so the built-in
        /// connectors exist, and only then do subclasses add their default sockets and plugs.
        /// </summary>
        protected override void Instantiate()
        {
            base.Instantiate();

            AddDeterminants();
            AddIntercepts();

            // Going through the property setters means an initial true actually creates and adds
            // the connector, raising the API change events.
            IncludeEnablePlug = GetInitialIncludeEnablePlugValue();
            IncludeErrorSocket = GetInitialIncludeErrorSocketValue();

            AddDefaultSockets();
            AddDefaultPlugs();
        }

        /// <summary>
        /// Collects determinants from the virtual overload into a fresh list and hands each one to
        /// the facade, so subclasses only fill the list and never touch the facade.
        /// </summary>
        private void AddDeterminants()
        {
            IList<IDeterminant> determinants = new List<IDeterminant>();
            AddDeterminants(determinants);

            foreach (IDeterminant determinant in determinants)
            {
                m_facade.AddDeterminant(determinant);
            }
        }

        /// <summary>
        /// By default adds one determinant tied to this feature's enabled state; overrides that
        /// want to keep it should call the base method.
        /// </summary>
        protected virtual void AddDeterminants(IList<IDeterminant> determinants)
        {
            determinants.Add(new FeatureEnabledDeterminant(this));
        }

        /// <summary>
        /// Same collection pattern as AddDeterminants, but for intercepts; the default virtual adds
        /// none.
        /// </summary>
        private void AddIntercepts()
        {
            IList<IIntercept> intercepts = new List<IIntercept>();
            AddIntercepts(intercepts);

            foreach (IIntercept intercept in intercepts)
            {
                m_facade.AddIntercept(intercept);
            }
        }

        protected virtual void AddIntercepts(IList<IIntercept> intercepts)
        {
        }

        #region 'Enable' plug
        [LocalizedDescription(typeof (TextResources), "LD_ConnectorHost_IncludeEnablePlug")]
        [LocalizedCategory(typeof (TextResources), "Category_Appearance")]
        public bool IncludeEnablePlug
        {
            get { return m_includeEnablePlug; }
            // The flag is set to whatever ShowEnablePlug reports, so it follows the real outcome:
            // if a listener cancels or the add fails, the flag stays false, and if a removal is
            // cancelled it stays true.
            set
            {
                if (m_includeEnablePlug != value)
                {
                    m_includeEnablePlug = ShowEnablePlug(value);
                }
            }
        }

        /// <summary>
        /// Returns the resulting include state rather than a success flag: true means the plug is
        /// hosted after the call, false means it is not.
        /// </summary>
        private bool ShowEnablePlug(bool show)
        {
            if (!show)
            {
                return RemoveEnablePlug();
            }
            return AddEnablePlug();
        }

        /// <summary>
        /// Creates the plug only on first use; the receiver is the Enable method and the plug uses
        /// an empty Inclusions list.
        /// </summary>
        private bool AddEnablePlug()
        {
            bool plugCreated = m_enablePlug == null;
            if (plugCreated)
            {
                m_enablePlug = CreatePlug<bool>(s_enablePlugName, Enable, new Inclusions());
            }

            IPlug[] plugs = new IPlug[] { m_enablePlug };
            var e = new ApiChangingEventArgs(null, plugs, true);
            // Listeners may cancel through e.Cancel before anything is added.
            OnApiChanging(e);

            // Passes false for checkRestrictedNames because Enable is itself a restricted name and
            // would otherwise be rejected by CanAdd.
            if (!e.Cancel && AddPlug(m_enablePlug, false))
            {
                OnApiChanged(new ApiChangedEventArgs(null, plugs, true));
                return true;
            }

            // On failure only a plug created in this call is dropped; an instance kept from an
            // earlier include stays for the next attempt.
            if (plugCreated)
            {
                m_enablePlug = null;
            }
            return false;
        }

        /// <summary>
        /// Returns false when the plug was removed (no longer included) and true when the change
        /// was cancelled or Remove refused it, matching the include-state meaning of
        /// ShowEnablePlug.
        /// </summary>
        private bool RemoveEnablePlug()
        {
            IPlug[] plugs = new IPlug[] { m_enablePlug };
            var e = new ApiChangingEventArgs(null, plugs, false);
            OnApiChanging(e);
            if (!e.Cancel && Remove(m_enablePlug))
            {
                OnApiChanged(new ApiChangedEventArgs(null, plugs, false));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Subclasses override this to start with the Enable plug included; Instantiate applies the
        /// value through the property.
        /// </summary>
        protected virtual bool GetInitialIncludeEnablePlugValue()
        {
            return false;
        }
        #endregion

        #region 'Error' socket
        [LocalizedDescription(typeof (TextResources), "LD_ConnectorHost_IncludeErrorSocket")]
        [LocalizedCategory(typeof (TextResources), "Category_Appearance")]
        public bool IncludeErrorSocket
        {
            get { return m_includeErrorSocket; }
            set
            {
                // As with the Enable plug, the stored flag is the outcome reported by
                // ShowErrorSocket, not the requested value.
                if (m_includeErrorSocket != value)
                {
                    m_includeErrorSocket = ShowErrorSocket(value);
                }
            }
        }

        private bool ShowErrorSocket(bool show)
        {
            if (!show)
            {
                return RemoveErrorSocket();
            }
            return AddErrorSocket();
        }

        /// <summary>
        /// Creates an IError-typed socket on first use, so TriggerErrorSocket can send exceptions
        /// through it as IDataSocket&lt;IError&gt;.
        /// </summary>
        private bool AddErrorSocket()
        {
            bool socketCreated = m_errorSocket == null;
            if (socketCreated)
            {
                m_errorSocket = CreateSocket<IError>(s_errorSocketName);
            }

            ISocket[] sockets = new ISocket[] { m_errorSocket };
            var e = new ApiChangingEventArgs(sockets, null, true);
            OnApiChanging(e);

            // The false argument skips the restricted-name check, since Error is on the restricted
            // list.
            if (!e.Cancel && AddSocket(m_errorSocket, false))
            {
                OnApiChanged(new ApiChangedEventArgs(sockets, null, true));
                return true;
            }

            // Keeps an earlier instance for reuse and forgets only a socket made in this call when
            // the add is cancelled or rejected.
            if (socketCreated)
            {
                m_errorSocket = null;
            }
            return false;
        }

        /// <summary>
        /// Returns false after a successful removal and true when a listener cancels or Remove
        /// declines, so the caller's flag reflects the actual state.
        /// </summary>
        private bool RemoveErrorSocket()
        {
            ISocket[] sockets = new ISocket[] { m_errorSocket };
            var e = new ApiChangingEventArgs(sockets, null, false);
            OnApiChanging(e);
            if (!e.Cancel && Remove(m_errorSocket))
            {
                OnApiChanged(new ApiChangedEventArgs(sockets, null, false));
                return false;
            }
            return true;
        }

        protected virtual bool GetInitialIncludeErrorSocketValue()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Hook called last in Instantiate, after the built-in connectors are in place, for
        /// subclasses to add their own sockets.
        /// </summary>
        protected virtual void AddDefaultSockets()
        {
        }

        protected virtual void AddDefaultPlugs()
        {
        }

        /// <summary>
        /// Plain creation via the connector factory; it does not host the socket, which the
        /// matching AddSocket overload does.
        /// </summary>
        protected virtual ISocket CreateSocket(string name)
        {
            return FactoryProvider.GetConnectorFactory().CreateSocket(name);
        }

        /// <summary>
        /// Creates and then hosts the socket; returns null when CanAdd rejects it, for example
        /// because the name or user name is taken.
        /// </summary>
        protected virtual ISocket AddSocket(string name)
        {
            ISocket socket = CreateSocket(name);
            return !AddSocket(socket) ? null : socket;
        }

        protected virtual ISocket CreateSocket(string name, string userName)
        {
            return FactoryProvider.GetConnectorFactory().CreateSocket(name, userName);
        }

        protected virtual ISocket AddSocket(string name, string userName)
        {
            ISocket socket = CreateSocket(name, userName);
            return !AddSocket(socket) ? null : socket;
        }

        protected virtual ISocket CreateSocket<T>(string name)
        {
            return FactoryProvider.GetConnectorFactory().CreateSocket<T>(name);
        }

        protected ISocket AddSocket<T>(string name)
        {
            ISocket socket = CreateSocket<T>(name);
            return !AddSocket(socket) ? null : socket;
        }

        protected virtual ISocket CreateSocket<T>(string name, string userName)
        {
            return FactoryProvider.GetConnectorFactory().CreateSocket<T>(name, userName);
        }

        /// <summary>
        /// Closes the private generic proxy over dataType and calls it, so the result matches
        /// CreateSocket&lt;T&gt;(name, userName) with T equal to dataType; failures inside surface
        /// wrapped in TargetInvocationException, as reflection Invoke does.
        /// </summary>
        protected virtual ISocket CreateSocket(Type dataType, string name, string userName)
        {
            MethodInfo createDataSocket = s_createDataSocketProxyMethod.MakeGenericMethod(dataType);
            object[] parameters = new object[] { name, userName };
            return (ISocket) createDataSocket.Invoke(this, parameters);
        }

        // ReSharper disable UnusedMember.Local
        private ISocket CreateDataSocketProxy<T>(string name, string userName)
        {
            return CreateSocket<T>(name, userName);
        }
        // ReSharper restore UnusedMember.Local

        protected ISocket AddSocket<T>(string name, string userName)
        {
            ISocket socket = CreateSocket<T>(name, userName);
            return !AddSocket(socket) ? null : socket;
        }

        /// <summary>
        /// Public-facing add path; always checks restricted names, so Error and Enable cannot be
        /// used here.
        /// </summary>
        protected bool AddSocket(ISocket socket)
        {
            return AddSocket(socket, true);
        }

        /// <summary>
        /// Throws on null; the list, Host, subscription and name index all change under SyncLock,
        /// while OnSocketAdded runs after the lock is released so overrides don't run inside it.
        /// </summary>
        private bool AddSocket(ISocket socket, bool checkRestrictedNames)
        {
            Common.ArgumentValidator.CheckForNullReference(socket, "socket");

            bool added;
            lock (SyncLock)
            {
                // CanAdd rejects a name already used by any socket or plug (plus restricted names
                // when asked) or a user name that matches another case-insensitively.
                if (added = CanAdd(socket, checkRestrictedNames))
                {
                    m_sockets.Add(socket);
                    socket.Host = this;
                    // The host subscribes to the socket's user-name events so it can veto clashing
                    // renames in OnEvent.
                    Subscribe(socket);
                    AddToNamedSocketDictionary(socket);
                }
            }

            if (added)
            {
                OnSocketAdded(socket);
            }
            return added;
        }

        /// <summary>
        /// If the index has not been built yet, GetNamedSocketDictionary builds it from m_sockets,
        /// which already holds the new socket; the assignment then rewrites the same entry.
        /// </summary>
        private void AddToNamedSocketDictionary(ISocket socket)
        {
            Dictionary<string, ISocket> namedSockets = GetNamedSocketDictionary();
            namedSockets[socket.Name] = socket;
        }

        /// <summary>
        /// Overrides should call the base so the socket is registered with the sequencing manager
        /// used for reordering and serialization.
        /// </summary>
        protected virtual void OnSocketAdded(ISocket socket)
        {
            m_sequencingManager.Register(socket);
        }

        /// <summary>
        /// Both tests must pass: the technical Name must be free (and not restricted when
        /// checkRestrictedNames is true), and the UserName must not match any hosted connector
        /// ignoring case.
        /// </summary>
        protected virtual bool CanAdd(ISocket socket, bool checkRestrictedNames = true)
        {
            return !ConnectorNameExists(socket.Name, checkRestrictedNames) && !ConnectorUserNameExists(socket.UserName);
        }

        /// <summary>
        /// Overloads without a filter list use an empty Exclusions, so the plug is built with no
        /// determinant or intercept excluded.
        /// </summary>
        protected virtual IPlug CreatePlug(string name, GenericEventHandler receiver)
        {
            return CreatePlug(name, receiver, new Exclusions());
        }

        protected virtual IPlug AddPlug(string name, GenericEventHandler receiver)
        {
            return AddPlug(name, receiver, new Exclusions());
        }

        /// <summary>
        /// User-name variants pass the determinant and intercept type lists from an empty
        /// Exclusions straight to the facade.
        /// </summary>
        protected virtual IPlug CreatePlug(string name, string userName, GenericEventHandler receiver)
        {
            Exclusions exclusions = new Exclusions();

            return m_facade.CreatePlug(
                name,
                userName,
                receiver,
                exclusions.DeterminantTypes,
                exclusions.InterceptTypes,
                true);
        }

        /// <summary>
        /// Each Add overload creates through its Create counterpart and returns null when AddPlug
        /// rejects the plug, otherwise the hosted plug.
        /// </summary>
        protected virtual IPlug AddPlug(string name, string userName, GenericEventHandler receiver)
        {
            IPlug plug = CreatePlug(name, userName, receiver);
            return !AddPlug(plug) ? null : plug;
        }

        protected virtual IPlug CreatePlug(string name, GenericEventHandler receiver, Exclusions exclusions)
        {
            return m_facade.CreatePlug(name, receiver, exclusions);
        }

        protected virtual IPlug AddPlug(string name, GenericEventHandler receiver, Exclusions exclusions)
        {
            IPlug plug = CreatePlug(name, receiver, exclusions);
            return !AddPlug(plug) ? null : plug;
        }

        protected virtual IPlug CreatePlug(string name, GenericEventHandler receiver, Inclusions inclusions)
        {
            return m_facade.CreatePlug(name, receiver, inclusions);
        }

        protected virtual IPlug AddPlug(string name, GenericEventHandler receiver, Inclusions inclusions)
        {
            IPlug plug = CreatePlug(name, receiver, inclusions);
            return !AddPlug(plug) ? null : plug;
        }

        /// <summary>
        /// Indexed-receiver overloads pass a null user name and forward the index to the facade
        /// together with the receiver.
        /// </summary>
        protected virtual IPlug CreatePlug(string name, GenericEventHandler<int> receiver, int index)
        {
            return CreatePlug(name, null, receiver, index, new Exclusions());
        }

        protected virtual IPlug AddPlug(string name, GenericEventHandler<int> receiver, int index)
        {
            return AddPlug(name, null, receiver, index, new Exclusions());
        }

        protected virtual IPlug CreatePlug(string name, string userName, GenericEventHandler<int> receiver, int index)
        {
            return CreatePlug(name, userName, receiver, index, new Exclusions());
        }

        protected virtual IPlug AddPlug(string name, string userName, GenericEventHandler<int> receiver, int index)
        {
            return AddPlug(name, userName, receiver, index, new Exclusions());
        }

        protected virtual IPlug CreatePlug(string name, string userName, GenericEventHandler<int> receiver, int index, Exclusions exclusions)
        {
            return m_facade.CreatePlug(name, userName, receiver, index, exclusions.DeterminantTypes, exclusions.InterceptTypes, true);
        }

        protected virtual IPlug AddPlug(string name, string userName, GenericEventHandler<int> receiver, int index, Exclusions exclusions)
        {
            IPlug plug = CreatePlug(name, userName, receiver, index, exclusions);
            return !AddPlug(plug) ? null : plug;
        }

        protected virtual IPlug CreatePlug(string name, GenericEventHandler<int> receiver, int index, Inclusions inclusions)
        {
            return m_facade.CreatePlug(name, receiver, index, inclusions);
        }

        protected virtual IPlug AddPlug(string name, GenericEventHandler<int> receiver, int index, Inclusions inclusions)
        {
            IPlug plug = CreatePlug(name, receiver, index, inclusions);
            return !AddPlug(plug) ? null : plug;
        }

        /// <summary>
        /// Generic overloads mirror the untyped ones, with a receiver that takes a T value and, for
        /// the indexed forms, an int index as well.
        /// </summary>
        protected virtual IPlug CreatePlug<T>(string name, GenericEventHandler<T> receiver)
        {
            return CreatePlug(name, receiver, new Exclusions());
        }

        protected virtual IPlug AddPlug<T>(string name, GenericEventHandler<T> receiver)
        {
            return AddPlug(name, receiver, new Exclusions());
        }

        protected virtual IPlug CreatePlug<T>(string name, string userName, GenericEventHandler<T> receiver)
        {
            Exclusions exclusions = new Exclusions();

            return m_facade.CreatePlug(
                name,
                userName,
                receiver,
                exclusions.DeterminantTypes,
                exclusions.InterceptTypes,
                true);
        }

        protected virtual IPlug AddPlug<T>(string name, string userName, GenericEventHandler<T> receiver)
        {
            IPlug plug = CreatePlug(name, userName, receiver);
            return !AddPlug(plug) ? null : plug;
        }

        protected virtual IPlug CreatePlug<T>(string name, GenericEventHandler<T> receiver, Exclusions exclusions)
        {
            return m_facade.CreatePlug(name, receiver, exclusions);
        }

        protected virtual IPlug AddPlug<T>(string name, GenericEventHandler<T> receiver, Exclusions exclusions)
        {
            IPlug plug = CreatePlug(name, receiver, exclusions);
            return !AddPlug(plug) ? null : plug;
        }

        protected virtual IPlug CreatePlug<T>(string name, GenericEventHandler<T> receiver, Inclusions inclusions)
        {
            return m_facade.CreatePlug(name, receiver, inclusions);
        }

        protected virtual IPlug AddPlug<T>(string name, GenericEventHandler<T> receiver, Inclusions inclusions)
        {
            IPlug plug = CreatePlug(name, receiver, inclusions);
            return !AddPlug(plug) ? null : plug;
        }

        protected virtual IPlug CreatePlug<T>(string name, GenericEventHandler<T, int> receiver, int index)
        {
            return CreatePlug(name, null, receiver, index, new Exclusions());
        }

        protected virtual IPlug AddPlug<T>(string name, GenericEventHandler<T, int> receiver, int index)
        {
            return AddPlug(name, null, receiver, index, new Exclusions());
        }

        protected virtual IPlug CreatePlug<T>(string name, string userName, GenericEventHandler<T, int> receiver, int index)
        {
            return CreatePlug(name, userName, receiver, index, new Exclusions());
        }

        protected virtual IPlug AddPlug<T>(string name, string userName, GenericEventHandler<T, int> receiver, int index)
        {
            return AddPlug(name, userName, receiver, index, new Exclusions());
        }

        protected virtual IPlug CreatePlug<T>(string name, string userName, GenericEventHandler<T, int> receiver, int index, Exclusions exclusions)
        {
            return m_facade.CreatePlug(name, userName, receiver, index, exclusions.DeterminantTypes, exclusions.InterceptTypes, true);
        }

        protected virtual IPlug AddPlug<T>(string name, string userName, GenericEventHandler<T, int> receiver, int index, Exclusions exclusions)
        {
            IPlug plug = CreatePlug(name, userName, receiver, index, exclusions);
            return !AddPlug(plug) ? null : plug;
        }

        protected virtual IPlug CreatePlug<T>(string name, GenericEventHandler<T, int> receiver, int index, Inclusions inclusions)
        {
            return m_facade.CreatePlug(name, receiver, index, inclusions);
        }

        protected virtual IPlug AddPlug<T>(string name, GenericEventHandler<T, int> receiver, int index, Inclusions inclusions)
        {
            IPlug plug = CreatePlug(name, receiver, index, inclusions);
            return !AddPlug(plug) ? null : plug;
        }

        /// <summary>
        /// Public-facing add path for plugs; always applies the restricted-name check.
        /// </summary>
        protected bool AddPlug(IPlug plug)
        {
            return AddPlug(plug, true);
        }

        /// <summary>
        /// Same shape as the socket version: null check, list, Host and subscription updated under
        /// SyncLock, then OnPlugAdded outside the lock; plugs have no name index.
        /// </summary>
        private bool AddPlug(IPlug plug, bool checkRestrictedNames)
        {
            Common.ArgumentValidator.CheckForNullReference(plug, "plug");

            bool added;
            lock (SyncLock)
            {
                if (added = CanAdd(plug, checkRestrictedNames))
                {
                    m_plugs.Add(plug);
                    plug.Host = this;
                    Subscribe(plug);
                }
            }

            if (added)
            {
                OnPlugAdded(plug);
            }
            return added;
        }

        /// <summary>
        /// Overrides should call the base so the plug is registered for sequencing.
        /// </summary>
        protected virtual void OnPlugAdded(IPlug plug)
        {
            m_sequencingManager.Register(plug);
        }

        protected virtual bool CanAdd(IPlug plug, bool checkRestrictedNames = true)
        {
            return !ConnectorNameExists(plug.Name, checkRestrictedNames) && !ConnectorUserNameExists(plug.UserName);
        }

        /// <summary>
        /// Validity means neither a technical name nor a case-insensitive user name already in use,
        /// with restricted names counted as taken.
        /// </summary>
        protected string GetUniqueConnectorName(string proposedName)
        {
            return GetUniqueConnectorName(proposedName, s => !ConnectorNameExists(s) && !ConnectorUserNameExists(s));
        }

        /// <summary>
        /// Appends 1, 2, ... to the original text until the predicate accepts; with Data and Data1
        /// taken, Data gives Data2. The loop has no upper bound and only ends when a name is
        /// accepted.
        /// </summary>
        private static string GetUniqueConnectorName(string proposedName, Predicate<string> nameIsValid)
        {
            string prefix = proposedName;
            int suffix = 1;
            while (nameIsValid(proposedName) == false)
            {
                proposedName = String.Format("{0}{1}", prefix, suffix);
                suffix++;
            }
            return proposedName;
        }

        /// <summary>
        /// Makes a batch of names unique against existing connectors, the reserved list and names
        /// already chosen in this batch; entries listed in ignore are kept unchanged without any
        /// check.
        /// </summary>
        protected string[] GetUniqueConnectorNames(string[] proposed, string[] reserved, string[] ignore)
        {
            reserved = reserved ?? new string[] { };
            ignore = ignore ?? new string[] { };

            var names = new string[proposed.Length];
            for (int i = 0; i < proposed.Length; i++)
            {
                string name = proposed[i];
                // names holds the results chosen so far, with later slots still null, so for
                // proposed {In, In} with In free the first stays In and the second becomes In1.
                names[i] = ignore.Contains(name)
                               ? name
                               : GetUniqueConnectorName(name,
                                                        s =>
                                                        !names.Contains(s) && !reserved.Contains(s) &&
                                                        !ConnectorNameExists(s) && !ConnectorUserNameExists(s));
            }
            return names;
        }

        /// <summary>
        /// Under SyncLock; CanRemove rejects null and List.Remove returns false for a socket not
        /// hosted here, and in both cases nothing else changes.
        /// </summary>
        protected virtual bool Remove(ISocket socket)
        {
            lock (SyncLock)
            {
                bool removed = CanRemove(socket) && m_sockets.Remove(socket);
                if (removed)
                {
                    // After removal the socket stops reporting renames to this host, is
                    // disconnected, loses its Host and leaves the name index.
                    Unsubscribe(socket);
                    socket.Disconnect();
                    socket.Host = null;
                    RemoveFromNamedSocketDictionary(socket);
                }
                return removed;
            }
        }

        private void RemoveFromNamedSocketDictionary(ISocket socket)
        {
            Dictionary<string, ISocket> namedSockets = GetNamedSocketDictionary();
            namedSockets.Remove(socket.Name);
        }

        /// <summary>
        /// Same as socket removal except there is no name index to update.
        /// </summary>
        protected virtual bool Remove(IPlug plug)
        {
            lock (SyncLock)
            {
                bool removed = CanRemove(plug) && m_plugs.Remove(plug);
                if (removed)
                {
                    Unsubscribe(plug);
                    plug.Disconnect();
                    plug.Host = null;
                }
                return removed;
            }
        }

        /// <summary>
        /// The base rule only rejects null; overrides can protect specific connectors from removal.
        /// </summary>
        protected virtual bool CanRemove(IConnector connector)
        {
            return connector != null;
        }

        /// <summary>
        /// Only the two user-name keys are subscribed; OnEvent handles exactly those.
        /// </summary>
        private void Subscribe(IKeyedEventPublisher<ConnectorEvent> publisher)
        {
            publisher.Subscribe(ConnectorEvent.UserNameChanging, this);
            publisher.Subscribe(ConnectorEvent.UserNameChanged, this);
        }

        private void Unsubscribe(IKeyedEventPublisher<ConnectorEvent> publisher)
        {
            publisher.Unsubscribe(ConnectorEvent.UserNameChanging, this);
            publisher.Unsubscribe(ConnectorEvent.UserNameChanged, this);
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Re-attaches this host to each connector's user-name events, as adding a connector
            // does.
            SubscribeConnectorsToEvents();

            // Include flags are not serialized, so they are rebuilt here. A flag is true only when
            // the stored connector is still hosted; a plug kept while
            // excluded (e.g. removed by the toggle) deserializes as not included.
            m_includeEnablePlug = (m_enablePlug != null && GetPlugs().Contains(m_enablePlug));
            m_includeErrorSocket = (m_errorSocket != null && GetSockets().Contains(m_errorSocket));

            // Called last, after subscriptions and include flags are restored, for subclasses with
            // their own post-deserialization work.
            OnInstanceDeserialization(context);
        }

        protected virtual void OnInstanceDeserialization(StreamingContext context)
        {
        }

        private void SubscribeConnectorsToEvents()
        {
            ISocket[] sockets = GetSockets();
            foreach (ISocket socket in sockets)
            {
                Subscribe(socket);
            }

            IPlug[] plugs = GetPlugs();
            foreach (IPlug plug in plugs)
            {
                Subscribe(plug);
            }
        }

        /// <summary>
        /// Expects a socket or a plug: anything not an ISocket is cast to IPlug and looked up in
        /// the plug list.
        /// </summary>
        public sealed override bool Hosts(IConnector connector)
        {
            lock (SyncLock)
            {
                return connector is ISocket ? m_sockets.Contains((ISocket)connector) : m_plugs.Contains((IPlug)connector);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the connector is not hosted here; otherwise true
        /// only when the current user name differs from the initial one and the initial one is not
        /// in use by any hosted connector, ignoring case.
        /// </summary>
        public override bool CanRevertName(IConnector connector)
        {
            CheckIsHost(connector);
            string intialUserName = connector.InitialUserName;
            return connector.UserName != intialUserName && !ConnectorUserNameExists(intialUserName);
        }

        /// <summary>
        /// Does nothing when CanRevertName is false; setting UserName raises the connector's rename
        /// events, so the change still passes through OnEvent.
        /// </summary>
        public override void RevertName(IConnector connector)
        {
            if (CanRevertName(connector))
            {
                connector.UserName = connector.InitialUserName;
            }
        }

        protected void CheckIsHost(IConnector connector)
        {
            if (!Hosts(connector))
            {
                throw new InvalidOperationException("connector is not hosted by this ConnectorHost");
            }
        }

        /// <summary>
        /// Returns a snapshot copy so callers can iterate without holding SyncLock while the list
        /// changes.
        /// </summary>
        public override ISocket[] GetSockets()
        {
            ISocket[] result;
            lock (SyncLock)
            {
                result = m_sockets.ToArray();
            }
            return result;
        }

        public override IPlug[] GetPlugs()
        {
            IPlug[] result;
            lock (SyncLock)
            {
                result = m_plugs.ToArray();
            }
            return result;
        }

        /// <summary>
        /// Exact, case-sensitive match on UserName, unlike the case-insensitive uniqueness checks;
        /// returns null when nothing matches.
        /// </summary>
        public override ISocket GetSocket(string userName)
        {
            lock (SyncLock)
            {
                ISocket socket = GetSockets().FirstOrDefault(s => s.UserName == userName);
                return socket;
            }
        }

        public override IPlug GetPlug(string userName)
        {
            lock (SyncLock)
            {
                IPlug plug = GetPlugs().FirstOrDefault(p => p.UserName == userName);
                return plug;
            }
        }

        /// <summary>
        /// Position in the current snapshot, or -1 when the socket is not hosted here.
        /// </summary>
        public override int GetPosition(ISocket socket)
        {
            return GetSockets().ToList().IndexOf(socket);
        }

        public override int GetPosition(IPlug plug)
        {
            return GetPlugs().ToList().IndexOf(plug);
        }

        public override void Move(ISocket socket, int position)
        {
            Move(socket, m_sockets, position, OnSocketMoved);
        }

        public override void Move(IPlug plug, int position)
        {
            Move(plug, m_plugs, position, OnPlugMoved);
        }

        /// <summary>
        /// Validates and reorders under SyncLock, then raises the moved event outside it; moving to
        /// the current position returns early without an event.
        /// </summary>
        private void Move<T>(T connector, IList<T> connectors, int position, Action<ConnectableEventArgs> onEventAction) where T : IConnector
        {
            int oldIndex;
            lock (SyncLock)
            {
                // position must lie in 0..Count-1, so with three connectors 3 throws
                // ArgumentException; this check runs before the membership check.
                CheckPosition(position, connectors.Count - 1);
                oldIndex = connectors.IndexOf(connector);
                // IndexOf gives -1 for a connector not in this list, which throws
                // InvalidOperationException.
                CheckPosition(oldIndex);
                if (oldIndex == position)
                {
                    return;
                }
                // Remove then Insert at the target: for [A, B, C], moving C to 0 gives [C, A, B]
                // and the event reports FromPosition 2, ToPosition 0.
                connectors.Remove(connector);
                connectors.Insert(position, connector);
            }

            onEventAction(new ConnectableEventArgs { Connector = connector, FromPosition = oldIndex, ToPosition = position });
        }

        private void CheckPosition(int position, int max)
        {
            if (position < 0 || position > max)
            {
                throw new ArgumentException(
                    "Target index must be greater than or equal to zero and less than the number of items in the collection",
                    "position");
            }
        }

        private void CheckPosition(int position)
        {
            if (position == -1)
            {
                throw new InvalidOperationException("The supplied connector does not belong to this ConnectorHost");
            }
        }

        /// <summary>
        /// Looks the socket up by technical Name through the index, exact match; null when absent.
        /// </summary>
        protected ISocket GetSocketByName(string name)
        {
            Dictionary<string, ISocket> namedSockets = GetNamedSocketDictionary();
            ISocket socket;
            return namedSockets.TryGetValue(name, out socket) ? socket : null;
        }

        /// <summary>
        /// Double-checked creation: the unlocked test avoids taking SyncLock once the index exists,
        /// the locked test stops two threads from both building it. ToDictionary throws on
        /// duplicate names, which the CanAdd checks keep out.
        /// </summary>
        private Dictionary<string, ISocket> GetNamedSocketDictionary()
        {
            if (m_namedSockets == null)
            {
                lock (SyncLock)
                {
                    if (m_namedSockets == null)
                        m_namedSockets = GetSockets().ToDictionary(s => s.Name);
                }
            }

            return m_namedSockets;
        }

        /// <summary>
        /// Plugs have no name index, so this scans a snapshot; exact, case-sensitive match on Name.
        /// </summary>
        protected IPlug GetPlugByName(string name)
        {
            IPlug[] plugs = GetPlugs();
            return plugs.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Always throws: formats the failed-transmission text with the data, source socket and
        /// target plug, and asks Throw to send the error out of the Error socket first.
        /// </summary>
        public virtual void NotifyFailedTransmission<T>(ISocket from, IPlug to, T data)
        {
            Throw(String.Format(TextResources.FailedTransmissionErrorText, data, from, to), true);
        }

        /// <summary>
        /// Dispatches the two subscribed keys; the sender is passed on as IConnector and the inner
        /// args are cast to the matching changing or changed type.
        /// </summary>
        public virtual void OnEvent(object sender, KeyedEventArgs<ConnectorEvent> args)
        {
            var senderAsConnector = sender as IConnector;
            switch (args.Key)
            {
                case ConnectorEvent.UserNameChanging:
                    ProcessConnectorUserNameChanging(senderAsConnector, args.InnerEventArgs as ValueChangingEventArgs<string>);
                    break;

                case ConnectorEvent.UserNameChanged:
                    ProcessConnectorUserNameChanged(senderAsConnector, args.InnerEventArgs as ValueChangedEventArgs<string>);
                    break;
            }
        }

        /// <summary>
        /// Runs the veto chain through the richer args and OnConnectorUserNameChanging, then copies
        /// Cancel back to the connector's own args, which is how a veto reaches the connector.
        /// </summary>
        private void ProcessConnectorUserNameChanging(IConnector sender, ValueChangingEventArgs<string> e)
        {
            ConnectorUserNameChangingEventArgs connectorUserNameChangingEventArgs =
                AnnounceNameChangingToSubTypes(sender, e);
            OnConnectorUserNameChanging(connectorUserNameChangingEventArgs);
            e.Cancel = connectorUserNameChangingEventArgs.Cancel;
        }

        /// <summary>
        /// We need to create a new event args, 'ConnectorUserNameChangingEventArgs', from the current args, 'ValueChangingEventArgs<string>'
        /// in order to announce the event to its sub-types, since the featureEventListener only accepts the new args type.
        /// </summary>
        private ConnectorUserNameChangingEventArgs AnnounceNameChangingToSubTypes(IConnector sender,
                                                                                  ValueChangingEventArgs<string> e)
        {
            var connectorUserNameChangingEventArgs = new ConnectorUserNameChangingEventArgs(sender, e.OriginalValue,
                                                                                            e.NewValue);
            // Calling through the overridable handler with this as sender lets the override below
            // apply its clash rule.
            ConnectorUserNameChanging(this, connectorUserNameChangingEventArgs);
            return connectorUserNameChangingEventArgs;
        }

        /// <summary>
        /// Vetoes a rename raised by this host for one of its connectors when the new name differs
        /// from the old one ignoring case and another connector already uses it; a pure case change
        /// such as out to Out is allowed.
        /// </summary>
        protected override void ConnectorUserNameChanging(IFeature sender, ConnectorUserNameChangingEventArgs e)
        {
            base.ConnectorUserNameChanging(sender, e);

            if (sender == this && e != null && this.GetConnectors().Contains(e.Connector))
            {
                if (string.Compare(e.OriginalValue, e.NewValue, StringComparison.InvariantCultureIgnoreCase) != 0 &&
                    ConnectorUserNameExists(e.NewValue))
                {
                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Changed events cannot be cancelled, so the wrapped args are only passed on to subclasses
        /// and listeners.
        /// </summary>
        private void ProcessConnectorUserNameChanged(IConnector sender, ValueChangedEventArgs<string> e)
        {
            ConnectorUserNameChangedEventArgs connectorUserNameChangedEventArgs = AnnounceUserNameChangeToSubTypes(sender, e);
            OnConnectorUserNameChanged(connectorUserNameChangedEventArgs);
        }

        /// <summary>
        /// We need to create a new event args, 'ConnectorUserNameChangedEventArgs', from the current args, 'ValueChangedEventArgs<string>'
        /// in order to announce the event to its sub-types, since the featureEventListener only accepts the new args type.
        /// </summary>
        private ConnectorUserNameChangedEventArgs AnnounceUserNameChangeToSubTypes(IConnector sender,
                                                                                   ValueChangedEventArgs<string> e)
        {
            var connectorUserNameChangedEventArgs = new ConnectorUserNameChangedEventArgs(sender, e.OldValue, e.NewValue);
            ConnectorUserNameChanged(this, connectorUserNameChangedEventArgs);
            return connectorUserNameChangedEventArgs;
        }

        /// <summary>
        /// Receiver of the built-in Enable plug; each bool arriving on the plug is passed to
        /// SetEnabled.
        /// </summary>
        protected virtual void Enable(bool data)
        {
            SetEnabled(data, true);
        }

        /// <summary>
        /// Resolves by technical Name; an unknown name gives null, which the overload below
        /// ignores.
        /// </summary>
        protected void TriggerSocket(string socketName)
        {
            TriggerSocket(GetSocketByName(socketName));
        }

        /// <summary>
        /// Only signal sockets are triggered; a null socket or a socket of another kind is silently
        /// ignored.
        /// </summary>
        protected virtual void TriggerSocket(ISocket socket)
        {
            if (socket is ISignalSocket)
            {
                ((ISignalSocket) socket).Send();
            }
        }

        protected void TriggerSocket<T>(string socketName, T data)
        {
            TriggerSocket(GetSocketByName(socketName), data);
        }

        /// <summary>
        /// Sends only when the socket is an IDataSocket&lt;T&gt; for this T; otherwise, including
        /// null, nothing happens.
        /// </summary>
        protected virtual void TriggerSocket<T>(ISocket socket, T data)
        {
            if (socket is IDataSocket<T>)
            {
                ((IDataSocket<T>) socket).Send(data);
            }
        }

        /// <summary>
        /// Applies a batch of removals and additions as one API change: one cancellable ApiChanging
        /// for the whole batch, then a single ApiChanged listing only the connectors actually
        /// changed.
        /// </summary>
        protected sealed class ApiChangeController
        {
            private readonly ConnectorHost m_host;

            public ApiChangeController(ConnectorHost host)
            {
                Common.ArgumentValidator.CheckForNullReference(host, "host");
                m_host = host;
            }

            /// <summary>
            /// Null arrays are allowed; the lists sized from them collect only the connectors whose
            /// remove or add succeeded.
            /// </summary>
            public void ChangeApi(IPlug[] plugsToRemove, ISocket[] socketsToRemove,
                                  IPlug[] plugsToAdd, ISocket[] socketsToAdd,
                                  bool checkRestrictedNames = true)
            {
                var plugListToRemove = new List<IPlug>(plugsToRemove == null ? 0 : plugsToRemove.Length);
                var socketListToRemove = new List<ISocket>(socketsToRemove == null ? 0 : socketsToRemove.Length);

                var plugListToAdd = new List<IPlug>(plugsToAdd == null ? 0 : plugsToAdd.Length);
                var socketListToAdd = new List<ISocket>(socketsToAdd == null ? 0 : socketsToAdd.Length);

                IConnector[][] allConnectors = { plugsToRemove, socketsToRemove, plugsToAdd, socketsToAdd };
                // With nothing to add or remove, no events are raised at all.
                if (AtLeastOneElementExists(allConnectors))
                {
                    var e = new ApiChangingEventArgs(socketsToAdd, plugsToAdd, socketsToRemove, plugsToRemove);
                    m_host.OnApiChanging(e);
                    if (!e.Cancel)
                    {
                        // The loops read the lists from the event args, and removals run before
                        // additions so a replacement can take a name freed in the same batch.
                        foreach (IPlug plug in e.PlugsToBeRemoved)
                        {
                            if (m_host.Remove(plug))
                            {
                                plugListToRemove.Add(plug);
                            }
                        }
                        foreach (ISocket socket in e.SocketsToBeRemoved)
                        {
                            if (m_host.Remove(socket))
                            {
                                socketListToRemove.Add(socket);
                            }
                        }
                        foreach (IPlug plug in e.PlugsToBeAdded)
                        {
                            // checkRestrictedNames is forwarded, so callers may pass false to add
                            // connectors named Error or Enable.
                            if (m_host.AddPlug(plug, checkRestrictedNames))
                            {
                                plugListToAdd.Add(plug);
                            }
                        }
                        foreach (ISocket socket in e.SocketsToBeAdded)
                        {
                            if (m_host.AddSocket(socket, checkRestrictedNames))
                            {
                                socketListToAdd.Add(socket);
                            }
                        }
                    }
                }

                IEnumerable<IConnector>[] allDislodgedConnectors = {plugListToRemove, socketListToRemove, plugListToAdd, socketListToAdd};
                // ApiChanged is raised only when at least one operation succeeded; the
                // OnApiChanged override then reorders plugs and sockets.
                if (AtLeastOneElementExists(allDislodgedConnectors))
                {
                    m_host.OnApiChanged(new ApiChangedEventArgs(socketListToAdd.ToArray(),
                                                                plugListToAdd.ToArray(),
                                                                socketListToRemove.ToArray(),
                                                                plugListToRemove.ToArray()));
                }
            }

            /// <summary>
            /// True when any of the sequences is non-null and has an element; a jagged array of
            /// connector arrays binds directly to the params parameter.
            /// </summary>
            private static bool AtLeastOneElementExists(params IEnumerable<IConnector>[] connectorArrays)
            {
                return connectorArrays.Any(connectorArray => connectorArray != null && connectorArray.Any());
            }
        }

        /// <summary>
        /// Checks plugs by linear scan and sockets through the name index, both exact matches;
        /// restricted names count as existing only when checkRestrictedNames is true.
        /// </summary>
        protected bool ConnectorNameExists(string name, bool checkRestrictedNames = true)
        {
            lock (SyncLock)
            {
                bool exists = GetPlugByName(name) != null || GetSocketByName(name) != null;
                if(checkRestrictedNames)
                    exists = exists || ConnectorNameIsRestricted(name);
                return exists;
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the two built-in names; subclasses can widen the
        /// list.
        /// </summary>
        protected virtual bool ConnectorNameIsRestricted(string name)
        {
            return name == s_errorSocketName || name == s_enablePlugName;
        }

        /// <summary>
        /// Case-insensitive match against every hosted plug and socket; a null user name matches
        /// any connector whose user name is also null.
        /// </summary>
        protected bool ConnectorUserNameExists(string userName)
        {
            return m_plugs.Any(p => ConnectorUserNamesAreSimilar(p.UserName, userName))
                   || m_sockets.Any(s => ConnectorUserNamesAreSimilar(s.UserName, userName));
        }

        /// <summary>
        /// Invariant-culture, case-insensitive equality; two nulls compare equal and null never
        /// equals a non-null string.
        /// </summary>
        protected static bool ConnectorUserNamesAreSimilar(string s1, string s2)
        {
            return String.Equals(s1, s2, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Needs at least two path parts whose first equals this feature's Name; the rest is
        /// matched against embedded and contained components, and the first non-null hit wins.
        /// Otherwise null.
        /// </summary>
        public override T Find<T>(string[] names)
        {
            if (names != null && names.Length > 1)
            {
                string root = names[0];
                if (root == Name)
                {
                    // For {Host, Out} this leaves {Out}, which is compared with the last part of
                    // each component's hierarchical name.
                    string[] childrenNames = RemoveRoot(names);

                    var components = new List<IHierarchicalComponent>();
                    GetHierarchicalComponents(components, true, true);

                    foreach (IHierarchicalComponent component in components)
                    {
                        T result = Find<T>(childrenNames, component);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }

            // Not found
            return null;
        }

        /// <summary>
        /// The base adds sockets then plugs as embedded elements and adds nothing for contained
        /// elements; subclasses with children extend this.
        /// </summary>
        protected virtual void GetHierarchicalComponents(List<IHierarchicalComponent> components, bool includeEmbeddedElements, bool includeContainedElements)
        {
            if (includeEmbeddedElements)
            {
                components.AddRange(GetSockets());
                components.AddRange(GetPlugs());
            }
        }

        /// <summary>
        /// Matches only components whose hierarchical name relative to this host has exactly one
        /// part equal to names[0]; a one-part path also needs a type assignable to T, and a longer
        /// path is handed with all its parts to the component's own finder.
        /// </summary>
        private T Find<T>(string[] names, IHierarchicalComponent component)
            where T : class
        {
            string[] hierarchicalNames = component.GetHierarchicalName(this).ToArray();
            if (hierarchicalNames.Length > 0)
            {
                hierarchicalNames = RemoveRoot(hierarchicalNames);
                if (hierarchicalNames.Length == 1 && hierarchicalNames[0] == names[0])
                {
                    if (names.Length == 1)
                    {
                        if (typeof (T).IsAssignableFrom(component.GetType()))
                        {
                            return component as T;
                        }
                    }
                    else if (component is IHierarchicalComponentFinder)
                    {
                        var hierarchicalComponentFinder = (IHierarchicalComponentFinder)component;
                        return hierarchicalComponentFinder.Find<T>(names);
                    }
                }
            }

            // Not found
            return null;
        }

        /// <summary>
        /// Tests each component against the regex and, when contained elements are included,
        /// searches into finder components as well. Each level passes depth minus one and stops
        /// descending at zero, so a negative depth never reaches zero and sets no limit.
        /// </summary>
        public override IMatchInfo[] Find(Regex regex, bool includeEmbeddedElements, bool includeContainedElements,
                                          int depth)
        {
            // Retrieve the list of feature elements that are subject to match tests
            var components = new List<IHierarchicalComponent>();
            GetHierarchicalComponents(components, includeEmbeddedElements, includeContainedElements);

            var matchInfos = new List<IMatchInfo>();
            foreach (IHierarchicalComponent component in components)
            {
                // Test this object for matches
                KeyValuePair<string, string>[] matches = component.GetMatchInfo(regex);
                if (matches != null)
                {
                    // Currently this object has been matched against.
                    // So we add the information to the collection.
                    matchInfos.Add(new MatchInfo(component, matches));
                }
                if (includeContainedElements)
                {
                    // match against the children contained by this component
                    var hierarchicalComponentFinder = component as IHierarchicalComponentFinder;
                    if (hierarchicalComponentFinder != null)
                    {
                        matchInfos.AddRange(
                            hierarchicalComponentFinder.Find(regex, true, includeContainedElements && depth != 0, depth - 1));
                    }
                }
            }

            return matchInfos.ToArray();
        }

        /// <summary>
        /// Drops the first element: {A, B, C} becomes {B, C} and a one-element array becomes empty;
        /// an empty array throws.
        /// </summary>
        protected string[] RemoveRoot(string[] elements)
        {
            if (elements.Length == 0)
            {
                throw new InvalidOperationException("Cannot remove the root of an empty array");
            }
            var result = new string[elements.Length - 1];
            Array.Copy(elements, 1, result, 0, result.Length);
            return result;
        }

        protected void Throw(string message)
        {
            Throw(message, false);
        }

        /// <summary>
        /// Wraps the message in a TransformException tied to this host; the overloads without the
        /// flag do not trigger the Error socket.
        /// </summary>
        protected void Throw(string message, bool triggerErrorSocket)
        {
            var ex = new TransformException(message, this);
            Throw(ex, triggerErrorSocket);
        }

        protected void Throw(string message, Exception ex)
        {
            Throw(message, ex, false);
        }

        protected void Throw(string message, Exception ex, bool triggerErrorSocket)
        {
            var te = new TransformException(message, ex, this);
            Throw(te, triggerErrorSocket);
        }

        /// <summary>
        /// Logs the exception as a warning first, then, if asked, sends it out of the Error socket,
        /// and finally lets it propagate to the caller, so these methods never return normally.
        /// </summary>
        protected void Throw(TransformException exception, bool triggerErrorSocket)
        {
            WriteTransformExceptionThrownMessage(exception);
            try
            {
                throw exception;
            }
            catch (TransformException te)
            {
                if (triggerErrorSocket)
                {
                    TriggerErrorSocket(te);
                }
                throw te;
            }
        }

        /// <summary>
        /// Does nothing when the Error socket is not hosted, so Throw still works with the socket
        /// excluded.
        /// </summary>
        private void TriggerErrorSocket(IError error)
        {
            ISocket errorSocket = GetSocketByName(s_errorSocketName);
            if (errorSocket != null)
            {
                TriggerSocket(errorSocket, error);
            }
        }

        /// <summary>
        /// Writes the composite message of the exception and its inner exceptions to the trace log
        /// at Warning level, with this class name as the category.
        /// </summary>
        private static void WriteTransformExceptionThrownMessage(TransformException exception)
        {
            string formatString = String.Format("The following TransformException was thrown:{0}{1}",
                                                 Environment.NewLine, exception.GetCompositeExceptionMessage());
            LabHelper.Write(formatString, typeof(ConnectorHost).Name, 1, 1, TraceEventType.Warning);
        }

        #region Serialization

        /// <summary>
        /// The sequencing manager receives hosted connectors plus excluded built-ins, so a removed
        /// Enable plug or Error socket kept for reuse is covered too; Union removes any duplicates.
        /// </summary>
        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            IConnector[] allConnectors = this.GetConnectors().Union(GetExcludedConnectors()).ToArray();
            m_sequencingManager.Serializing(allConnectors);
        }

        private IConnector[] GetExcludedConnectors()
        {
            var list = new List<IConnector>();
            AddExcludedConnectors(list);
            return list.ToArray();
        }

        /// <summary>
        /// Returns the built-in connectors that exist but are not currently hosted; subclasses with
        /// their own kept-but-removed connectors add them here.
        /// </summary>
        protected virtual void AddExcludedConnectors(List<IConnector> list)
        {
            if (m_enablePlug != null && !GetPlugs().Contains(m_enablePlug))
            {
                list.Add(m_enablePlug);
            }
            if (m_errorSocket != null && !GetSockets().Contains(m_errorSocket))
            {
                list.Add(m_errorSocket);
            }
        }

        #endregion

        /// <summary>
        /// After the base raises the event, plugs and then sockets are moved to the positions the
        /// sequencing manager asks for, each move raising its own moved event.
        /// </summary>
        protected override void OnApiChanged(ApiChangedEventArgs e)
        {
            base.OnApiChanged(e);
            ReorderPlugs();
            ReorderSockets();
        }

        /// <summary>
        /// Takes one snapshot, asks the sequencing manager for each plug's target index within it,
        /// and applies the moves in ascending target order so earlier positions are filled first.
        /// </summary>
        private void ReorderPlugs()
        {
            var plugs = GetPlugs();
            var reorderings = (from p in plugs
                               let index = m_sequencingManager.GetTargetIndex(p, plugs)
                               select new { Plug = p, NewIndex = index }).OrderBy(a => a.NewIndex);
            foreach (var reordering in reorderings)
            {
                Move(reordering.Plug, reordering.NewIndex);
            }
        }

        /// <summary>
        /// Same procedure as ReorderPlugs, applied to the sockets.
        /// </summary>
        private void ReorderSockets()
        {
            var sockets = GetSockets();
            var reorderings = (from s in sockets
                               let index = m_sequencingManager.GetTargetIndex(s, sockets)
                               select new { Socket = s, NewIndex = index }).OrderBy(a => a.NewIndex);
            foreach (var reordering in reorderings)
            {
                Move(reordering.Socket, reordering.NewIndex);
            }
        }

        #region Nested classes

        /// <summary>
        /// Captures a host and socket so a signal trigger can be carried out later by calling
        /// Trigger, which goes through the host's overridable TriggerSocket.
        /// </summary>
        private class SocketTriggerRequestInfo
        {
            public SocketTriggerRequestInfo(ConnectorHost host, ISocket socket)
            {
                Host = host;
                Socket = socket;
            }

            public ConnectorHost Host { get; private set; }
            public ISocket Socket { get; private set; }

            public virtual void Trigger()
            {
                Host.TriggerSocket(Socket);
            }
        }

        /// <summary>
        /// Adds a data payload; Trigger sends it through TriggerSocket&lt;T&gt;, which ignores
        /// sockets that are not IDataSocket&lt;T&gt;.
        /// </summary>
        private sealed class DataSocketTriggerRequestInfo<T> : SocketTriggerRequestInfo
        {
            public DataSocketTriggerRequestInfo(ConnectorHost host, ISocket socket, T data)
                : base(host, socket)
            {
                Data = data;
            }

            public T Data { get; set; }

            public override void Trigger()
            {
                Host.TriggerSocket(Socket, Data);
            }
        }
        #endregion
    }
}
