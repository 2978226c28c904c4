/*
 * Runs a feature group in another domain over a WCF duplex channel while this instance stands in
 * for it locally. On Load, or when the first inward flow arrives, the group clones itself,
 * serializes the clone with one shared binary formatter and passes the bytes and client mode to
 * the service proxy, then marks itself IsRemoteLoaded. Inward flows and data go out through the
 * proxy's Send calls. Results come back through the OnReceive callbacks, which trigger local
 * sockets on new threads. Interrupt, error, status and session callbacks are renamed into the
 * local hierarchy and handed to the callback relayer, while Unload, a channel fault or a session
 * end tears down the proxy and fires the Unloaded socket.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.FrameworkAdapter;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace DALLETRA.TransformFramework.Features.Specialist
{
    [FeatureCategory(typeof(TextResources), "Category_Groups")]
    [FeatureCategory(typeof(TextResources), "Category_Specialist")]
    [Feature(UserFacing = true, TemplateNameKey = "Template_RemoteFeatureGroup", ResourceType = typeof(TextResources), DescriptionKey = "Description_RemoteFeatureGroup")]
    [FeatureConnectorDescription("Loaded", typeof(TextResources), "FCD_RemoteFeatureGroup_Loaded")]
    [FeatureConnectorDescription("Unloaded", typeof(TextResources), "FCD_RemoteFeatureGroup_Unloaded")]
    [FeatureConnectorDescription("SetUri", typeof(TextResources), "FCD_RemoteFeatureGroup_SetUri")]
    [FeatureConnectorDescription("Load", typeof(TextResources), "FCD_RemoteFeatureGroup_Load")]
    [FeatureConnectorDescription("Unload", typeof(TextResources), "FCD_RemoteFeatureGroup_Unload")]
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
    [Serializable]
    [RemoteGroupGateway]
    public class RemoteFeatureGroup : ConfigurableFeatureGroup, IRemoteFeatureGroup, IRemoteFeatureGroupServiceCallback, IInterruptServiceCallback
    {
        IInterruptManager m_nonRemotedInterruptManager;
        /// <summary>
        /// Returned once IsRemoted is true, that is, in the instance whose features actually run.
        /// </summary>
        IInterruptManager m_remotedInterruptManager;
        /// <summary>
        /// OptionalField lets streams written without this field deserialize, leaving the group
        /// unsecured.
        /// </summary>
        [OptionalField]
        bool m_secured;
        /// <summary>
        /// Category passed to LabHelper.Write by both trace helpers at the end of the class.
        /// </summary>
        private static readonly string s_labCategory = "RemoteFeatureGroup";
        /// <summary>
        /// Open generic SendData&lt;T&gt;, found by name among this class's own non-public instance
        /// methods; GetSendDataMethod closes it per socket data type, so renaming SendData or
        /// declaring another method of that name here breaks this lookup.
        /// </summary>
        static readonly MethodInfo s_sendDataMethod = typeof(RemoteFeatureGroup).GetMethod("SendData", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        /// <summary>
        /// DeclaredOnly keeps base-class TriggerSocket overloads out of the match, so only the
        /// private TriggerSocket&lt;T&gt; taking a byte array is found and later closed per data
        /// type.
        /// </summary>
        static readonly MethodInfo s_triggerSocketMethod = typeof(RemoteFeatureGroup).GetMethod("TriggerSocket", BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        [NonSerialized]
        bool m_isRemoteLoaded;
        /// <summary>
        /// Serialized, unlike the load flag; CreateProxyAndLoad sets it true only while the clone
        /// is taken and serialized.
        /// </summary>
        bool m_isRemoted;
        [NonSerialized]
        ISocket m_loadedSocket;
        [NonSerialized]
        ISocket m_unloadedSocket;
        /// <summary>
        /// Part of the serialized state, so it travels with the group's bytes.
        /// </summary>
        string m_uri;
        [NonSerialized]
        IRemoteFeatureGroupService m_proxy;
        [NonSerialized]
        ServiceMonitor m_monitor;
        [NonSerialized]
        volatile IGenericFormatter m_formatter;
        [NonSerialized]
        EventHandler m_outputReceived;
        [NonSerialized]
        ICallbackRelayer m_callbackRelayer;
        [NonSerialized]
        volatile Dictionary<Type, MethodInfo> m_sendDataMethods;
        [NonSerialized]
        volatile Dictionary<Type, MethodInfo> m_triggerSocketMethods;
        [NonSerialized]
        HashSet<IFeature> m_busyFeatures;

        #region Constructors

        /// <summary>
        /// Both constructors end in Initialise, so the two interrupt managers exist before Secured
        /// or InterruptManager is used.
        /// </summary>
        public RemoteFeatureGroup()
        {
            Initialise();
        }

        public RemoteFeatureGroup(string name)
            : base(name)
        {
            Initialise();
        }

        /// <summary>
        /// Creates the pair of interrupt managers; which one is handed out depends on IsRemoted at
        /// the time of the call.
        /// </summary>
        void Initialise()
        {
            m_nonRemotedInterruptManager = new RemoteInterruptManagerFacade(this);
            m_remotedInterruptManager = new InterruptManager();
        }

        /// <summary>
        /// Group state read from a file or a persistence store always comes back unsecured, while
        /// other contexts keep the streamed flag. Both managers are then enabled exactly when the
        /// group is not secured, as the Secured setter would leave them.
        /// </summary>
        protected override void OnInstanceDeserialization(StreamingContext context)
        {
            base.OnInstanceDeserialization(context);

            // HasFlag tests each state on its own, so a context that combines File or Persistence
            // with other states still clears the flag.
            if (context.State.HasFlag(StreamingContextStates.File) ||
                context.State.HasFlag(StreamingContextStates.Persistence))
            {
                m_secured = false;
            }

            var enabled = !Secured;
            m_nonRemotedInterruptManager.Enabled = enabled;
            m_remotedInterruptManager.Enabled = enabled;
        }

        #endregion

        #region Interrupt Support

        [Browsable(false)]
        public IInterruptManager InterruptManager
        {
            get
            {
                if (!IsRemoted)
                {
                    return m_nonRemotedInterruptManager;
                }

                return m_remotedInterruptManager;
            }
        }

        /// <summary>
        /// Follows the same split as InterruptManager: a facade waiting room tied to this group
        /// while not remoted, a plain ThreadWaitingRoom once remoted.
        /// </summary>
        public IThreadWaitingRoom CreateWaitingRoom(IInterruptible interruptible)
        {
            if (!IsRemoted)
            {
                return new RemoteThreadWaitingRoomFacade(interruptible, this);
            }

            return new ThreadWaitingRoom(interruptible);
        }

        /// <summary>
        /// Reads a static flag on the InterruptManager type, so every group gives the same answer.
        /// </summary>
        [Browsable(false)]
        public bool InterruptTestingDisabled
        {
            get { return DALLETRA.TransformFramework.InterruptManager.AllDisabled; }
        }

        #endregion

        /// <summary>
        ///     Gets or sets whether this feature group is secured.  When it is secured
        ///     its interrupt managers are disabled.
        /// </summary>
        [Browsable(false)]
        public bool Secured
        {
            get { return m_secured; }
            // Keeps both managers in step with the flag whichever one is currently in use: true
            // disables both, false enables both.
            set
            {
                m_secured = value;
                m_nonRemotedInterruptManager.Enabled = !value;
                m_remotedInterruptManager.Enabled = !value;
            }
        }

        /// <summary>
        ///     Is the remote instance of this feature group loaded through the proxy?
        /// </summary>
        [Browsable(false)]
        public bool IsRemoteLoaded
        {
            get { return m_isRemoteLoaded; }
            private set
            {
                m_isRemoteLoaded = value;
            }
        }

        /// <summary>
        ///     Is the feature group executing in a remote domain, managed by this proxy class?
        /// </summary>
        [Browsable(false)]
        public bool IsRemoted
        {
            get { return m_isRemoted; }
            // Acts only on a real change. Turning on starts an empty busy set; turning off drops
            // the set and clears Busy, so a group leaving the remoted state does not stay busy
            // from earlier child reports.
            private set
            {
                if (m_isRemoted != value)
                {
                    m_isRemoted = value;

                    if (value)
                    {
                        m_busyFeatures = new HashSet<IFeature>();
                    }
                    else
                    {
                        m_busyFeatures = null;
                        Busy = false;
                    }
                }
            }
        }

        /// <summary>
        ///     Gets or sets whether the feature group is running.  The value can only be
        ///     set while the feature group is remoted.
        /// </summary>
        public override bool IsRunning
        {
            get { return base.IsRunning; }
            set
            {
                if (IsRemoted)
                {
                    base.IsRunning = value;
                }
            }
        }

        /// <summary>
        ///     Ensures that the feature cannot be renamed once it is remoted.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnNameChanging(ValueChangingEventArgs<string> e)
        {
            // The cancel is set after the base handler runs, so a loaded or remoted group keeps
            // its name whatever the base left in the event arguments.
            base.OnNameChanging(e);

            if (IsRemoteLoaded || IsRemoted)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        ///     Configures the feature.
        /// </summary>
        protected override void AddDefaultSockets()
        {
            base.AddDefaultSockets();

            // Loaded fires after a successful load and Unloaded after a proxy is torn down;
            // LoadedSocket and UnloadedSocket look them up by these exact names.
            AddSocket("Loaded");
            AddSocket("Unloaded");
        }

        /// <summary>
        ///     Configures the feature.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            // The string plug reaches SetUri with the error-socket flag set, unlike the Uri
            // property setter.
            AddPlug<string>("SetUri", SetUri);
            AddPlug("Load", Load);
            AddPlug("Unload", Unload);
        }

        #region Sockets

        /// <summary>
        ///     Gets the Loaded socket.
        /// </summary>
        protected ISocket LoadedSocket
        {
            // Looked up once and cached; the field is not serialized, so a deserialized copy looks
            // the socket up again on first use.
            get
            {
                if (m_loadedSocket == null)
                {
                    m_loadedSocket = GetSocketByName("Loaded");
                }

                return m_loadedSocket;
            }
        }

        /// <summary>
        ///     Gets the Unloaded socket.
        /// </summary>
        protected ISocket UnloadedSocket
        {
            get
            {
                if (m_unloadedSocket == null)
                {
                    m_unloadedSocket = GetSocketByName("Unloaded");
                }

                return m_unloadedSocket;
            }
        }

        #endregion

        #region Plugs

        /// <summary>
        ///     Gets or sets the URI where the remote feature group is executed.
        /// </summary>
        [LocalizedDescription(typeof(TextResources), "LD_RemoteFeatureGroup_Uri")]
        public string Uri
        {
            get { return m_uri; }
            // Validates like the plug but passes false for the error-socket flag.
            set { SetUri(value, false); }
        }

        /// <summary>
        ///     Assigns the URI setting, raising an error if the URI is invalid.
        /// </summary>
        /// <param name="uri">The new URI.</param>
        protected virtual void SetUri(string uri)
        {
            SetUri(uri, true);
        }

        private void SetUri(string uri, bool triggerErrorSocket)
        {
            if (String.IsNullOrEmpty(uri) || System.Uri.IsWellFormedUriString(uri, UriKind.Absolute))
            {
                m_uri = uri;
                return;
            }
            Throw(String.Format(TextResources.ErrMsg_SetInvalidUri, GetHierarchicalName().ToString(), uri), triggerErrorSocket);
        }

        #endregion

        /// <summary>
        ///     Aborts the feature group and unloads the remote instance.
        /// </summary>
        public override void Abort()
        {
            // The base abort runs first, then the remote copy is unloaded; Unload does nothing
            // when there is no proxy.
            base.Abort();
            Unload();
        }
        
        /// <summary>
        ///     Loads the feature.  This will create a remote instance of the entire feature
        ///     group assuming it is valid.
        /// </summary>
        protected virtual void Load()
        {
            // Repeated calls are harmless: a group already loaded, already remoted or disabled is
            // left as it is.
            SerializeToTargetDomainIfNecessary();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Need to trap the broad category of remoting exceptions happen, so that the error message can explain what went wrong.")]
        private void SerializeToTargetDomainIfNecessary()
        {
            // The outcome is recorded inside the lock and acted on afterwards, so the error report
            // and the Loaded socket run without SyncLock held.
            bool isRemoted = false;
            Exception remoteError = null;

            lock (SyncLock)
            {
                // These checks stop a second load, stop an instance with IsRemoted set from
                // loading itself again, and skip disabled groups.
                if (!IsRemoted && !IsRemoteLoaded && Enabled)
                {
                    try
                    {
                        CreateProxyAndLoad();
                        isRemoted = true;
                    }
                    catch (TransformException)
                    {
                        // Disable clears the proxy and both flags and disables the group, so later
                        // flows do not retry the load; a TransformException then propagates
                        // unchanged.
                        Disable();
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure, such as a channel or serialization error, is kept and
                        // reported once the lock is released.
                        Disable();
                        remoteError = ex;
                    }
                }
            }
            
            if (remoteError != null)
            {
                // The original exception goes to Throw with a message naming this group and its
                // Uri, so the cause stays attached.
                Throw(String.Format(TextResources.ErrMsg_RemoteGroupSerializationFailed, GetHierarchicalName().ToString(), Uri), remoteError, true);
            }
            else if (isRemoted)
            {
                // Fault monitoring and the service monitor start only after a load that succeeded;
                // the Loaded socket fires last.
                MonitorChannelFault((ICommunicationObject)m_proxy, true);
                EnableServiceMonitor(true);
                TriggerSocket(LoadedSocket);
            }
        }

        /// <summary>
        /// Names of binding configurations that BindingHelper reads for named-pipe and TCP
        /// addresses.
        /// </summary>
        const string IPC_BINDING_CONFIG_NAME = "ipcLargeMessageBinding";
        const string TCP_BINDING_CONFIG_NAME = "tcpLargeMessageBinding";

        private void CreateProxyAndLoad()
        {   
            m_proxy = CreateProxy();
            IsRemoted = true;

            var clone = FeatureUtils.Clone(this);
            var formatter = GetFormatter();
            var data = clone.SerializeToBytes(formatter);
            // GetClientMode sends Unknown when no callback relayer is available.
            m_proxy.Load(GetClientMode(), data);
            IsRemoteLoaded = true;
            IsRemoted = false;

            // The log entry and the loaded notice follow only a load that returned normally.
            WriteProxyLoadedMessage(Name);
            OnThisRemoteFeatureGroupLoadedChanged(true);
        }

        private IRemoteFeatureGroupService CreateProxy()
        {
            // The InstanceContext wraps this object, so callbacks from the service such as
            // OnReceive, OnError and the interrupt notices arrive on this same instance.
            InstanceContext domain = new InstanceContext(this);
            var address = GetEndpointAddress();
            var binding = GetBinding(address);
            var proxy = DuplexChannelFactory<IRemoteFeatureGroupService>.CreateChannel(domain, binding, address);
            return proxy;
        }

        private Binding GetBinding(EndpointAddress address)
        {
            Binding binding = null;
            switch (address.Uri.Scheme)
            {
                case "http":
                case "https":
                    break;
                case "net.pipe":
                    binding = CreateBinding<NetNamedPipeBinding>(IPC_BINDING_CONFIG_NAME);
                    break;
                case "net.tcp":
                    binding = CreateBinding<NetTcpBinding>(TCP_BINDING_CONFIG_NAME);
                    break;
            }

            if (binding == null)
            {
                Throw(String.Format(TextResources.ErrMsg_NoSchemeBinding, address.Uri), true);
            }

            return binding;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This is the only outlet available for sensible error reporting")]
        private T CreateBinding<T>(string bindingConfigName)
            where T : Binding
        {
            // The bare catch covers a failure inside BindingHelper and also a configured binding
            // that is not of type T, since the cast sits inside the try; both report T's name and
            // the configuration name.
            var result = default(T);
            try
            {
                result = (T)BindingHelper.CreateBinding(bindingConfigName);
            }
            catch
            {
                var message = string.Format(TextResources.ErrMsg_ConfigBindingProblem, typeof(T).Name, bindingConfigName);
                Throw(message, true);
            }
            return result;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "This is the only outlet available for sensible error reporting")]
        private EndpointAddress GetEndpointAddress()
        {
            // A null Uri makes EndpointAddress throw ArgumentNullException, which maps to the
            // not-set message; empty or malformed text throws UriFormatException, which maps to
            // the invalid-URI message.
            EndpointAddress address = null;
            var uri = Uri;

            try
            {
                address = new EndpointAddress(uri);
            }
            catch (UriFormatException)
            {
                Throw(String.Format(TextResources.ErrMsg_InvalidUri, uri), true);
            }
            catch (ArgumentNullException)
            {
                Throw(String.Format(TextResources.ErrMsg_UriNotSet, GetHierarchicalName().ToString()), true);
            }

            return address;
        }

        /// <summary>
        /// Enabling wraps the current proxy in a new monitor. Disabling disposes the current one
        /// through a using block, which skips a null monitor, so Unload can call this before any
        /// load has happened.
        /// </summary>
        private void EnableServiceMonitor(bool enable)
        {
            if (enable)
            {
                m_monitor = new ServiceMonitor(m_proxy);
            }
            else
            {
                using(m_monitor) { }
            }
        }

        /// <summary>
        /// Accepts null because Unload passes m_proxy even when none exists, and casting a null
        /// proxy gives null.
        /// </summary>
        private void MonitorChannelFault(ICommunicationObject obj, bool subscribe)
        {
            if (obj != null)
            {
                if (subscribe)
                {
                    obj.Faulted += CommunicationObject_Faulted;
                }
                else
                {
                    obj.Faulted -= CommunicationObject_Faulted;
                }
            }
        }

        /// <summary>
        /// A faulted channel unloads the group and reports the stopped-running error, both on a new
        /// coordinated thread rather than on the thread raising the event.
        /// </summary>
        private void CommunicationObject_Faulted(object sender, EventArgs e)
        {
            ThreadCoordinator.GetCoordinator().StartNewThread(
                delegate(object state)
                {
                    Unload();
                    Throw(TextResources.ErrMsg_RemoteGroupStoppedRunning, true);
                }, null);
        }

        /// <summary>
        /// Called with SyncLock held after a failed load; the proxy is dropped without being
        /// called, so no Unloaded socket or loaded-changed notice follows.
        /// </summary>
        private void Disable()
        {
            m_proxy = null;
            IsRemoted = false;
            IsRemoteLoaded = false;
            SetEnabled(false, true);
        }

        /// <summary>
        ///     Unloads the feature, removing the remote instance of the entire
        ///     feature group.
        /// </summary>
        protected virtual void Unload()
        {
            // Monitoring is detached first, so a channel fault during the unload no longer reaches
            // CommunicationObject_Faulted.
            EnableServiceMonitor(false);
            MonitorChannelFault((ICommunicationObject)m_proxy, false);

            bool serviceUnloaded = false;
            lock(SyncLock)
            {
                if (m_proxy != null)
                {
                    try
                    {
                        // If the remote unload throws, the channel is aborted instead; the finally
                        // block clears the local state in both cases.
                        m_proxy.Unload();
                    }
                    catch
                    {
                        (m_proxy as ICommunicationObject).Abort();
                    }
                    finally
                    {
                        // Clearing m_proxy inside the lock is what turns a second Unload, from a
                        // fault, a session end or Abort, into a no-op.
                        IsRemoteLoaded = false;
                        Busy = false;
                        m_proxy = null;

                        serviceUnloaded = true;
                    }
                }
            }

            // The loaded notice and the Unloaded socket follow only when a proxy was actually torn
            // down, and run after the lock is released.
            if (serviceUnloaded)
            {
                OnThisRemoteFeatureGroupLoadedChanged(false);
                TriggerSocket(UnloadedSocket);
            }
        }

        /// <summary>
        ///     Prevents the feature from being renamed once it is remoted.
        ///     Does nothing if it is not remoted.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        protected override void NameChanging(IFeature sender, ValueChangingEventArgs<string> e)
        {
            // Applies to features inside the group: once loaded or remoted, their renames are
            // cancelled after the base handler has run.
            base.NameChanging(sender, e);

            if (IsRemoted || IsRemoteLoaded)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        ///     Prevents the user name from being changed once a Remote Feature Group is in place.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        protected override void ConnectorUserNameChanging(IFeature sender, ConnectorUserNameChangingEventArgs e)
        {
            // Same rule for connector user names, which Send matches against inner sockets by
            // UserName.
            base.ConnectorUserNameChanging(sender, e);

            if (IsRemoted || IsRemoteLoaded)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        ///     Prevents the api from being changed once a Remote Feature Group is in place.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        protected override void ApiChanging(IFeature sender, ApiChangingEventArgs e)
        {
            // Same cancel rule for API changes while a remote copy exists.
            base.ApiChanging(sender, e);

            if (IsRemoted || IsRemoteLoaded)
            {
                e.Cancel = true;
            }
        }

        #region Remote Sending

        /// <summary>
        ///     Gets the formatter that is configured for this framework.
        /// </summary>
        /// <returns>A formatter that is configured for this framework.</returns>
        protected IGenericFormatter GetFormatter()
        {
            // Double-checked creation under SyncLock yields one formatter with a Remoting
            // streaming context and a cross-platform surrogate selector, shared by every serialize
            // and deserialize call in this class.
            if (m_formatter == null)
            {
                lock (SyncLock)
                {
                    if (m_formatter == null)
                    {
                        m_formatter = new GenericNormalisingBinaryFormatter
                        {
                            Context = new StreamingContext(StreamingContextStates.Remoting),
                            SurrogateSelector = new CrossPlatformSurrogateSelector()
                        };
                    }
                }
            }
            
            return m_formatter;
        }

        /// <summary>
        ///     Sends a flow to the remote feature group within
        ///     the remote domain.
        /// </summary>
        /// <param name="socket">The socket where the flow is starting.</param>
        protected override void TriggerInwardFacingSocket(ISocket socket)
        {
            // An inward flow loads the remote copy on demand. The proxy is read once into a local,
            // so the check and the call use the same reference.
            SerializeToTargetDomainIfNecessary();

            var proxy = m_proxy;
            if (IsRemoteLoaded)
            {
                try
                {
                    proxy.Send(socket.UserName);
                }
                catch (Exception ex)
                {
                    // A failed send means the remote copy can no longer be used: it is unloaded,
                    // and the error carries the exception from the channel.
                    Unload();
                    Throw(TextResources.ErrMsg_RemoteGroupStoppedRunning, ex, true);
                }
            }
        }

        /// <summary>
        ///     Sends data to the remote feature group within
        ///     the remote domain.
        /// </summary>
        /// <param name="socket">The socket where the flow is starting.</param>
        /// <param name="data">The data to send.</param>
        /// <typeparam name="T">The type of data to send.</typeparam>
        protected override void TriggerInwardFacingSocket<T>(ISocket socket, T data)
        {
            // The data is serialized before any load, so a value that cannot be serialized fails
            // before a proxy is created.
            var formatter = GetFormatter();
            byte[] serialized;
            lock (formatter)
            {
                serialized = data.SerializeToBytes(formatter);
            }

            SerializeToTargetDomainIfNecessary();

            var proxy = m_proxy;
            if (IsRemoteLoaded)
            {
                try
                {
                    // The socket's user name tells the remote copy which inner socket receives the
                    // bytes.
                    proxy.Send(socket.UserName, serialized);
                }
                catch (Exception ex)
                {
                    Unload();
                    Throw(TextResources.ErrMsg_RemoteGroupStoppedRunning, ex, true);
                }
            }
        }

        /// <summary>
        ///     Sends a flow to a socket with the given name within the remote domain.
        /// </summary>
        /// <param name="socketName">The inward facing socket to receive the incoming flow.</param>
        public void Send(string socketName)
        {
            if (IsRemoted)
            {
                // The cast is applied to the search result, so a missing name gives null and
                // reaches the unknown-socket error.
                var socket = (ISignalSocket)InnerSockets.FirstOrDefault(s => s.UserName == socketName);
                if (socket != null)
                {
                    socket.Send();
                }
                else
                {
                    ThrowUnknownInwardFacingInputError(socketName);
                }
            }
        }

        /// <summary>
        ///     Sends a flow to a socket with the given name within the remote domain.
        /// </summary>
        /// <param name="socketName">The inward facing socket to receive the incoming flow.</param>
        /// <param name="data">The data to send.</param>
        public void Send(string socketName, byte[] data)
        {
            // Invokes SendData<T> closed over the socket's DataType by reflection, so the bytes
            // are deserialized as the type the inner socket expects. For example, a socket whose
            // DataType is Int32 calls SendData<Int32>, whose parameter requires an
            // IDataSocket<Int32>.
            if (IsRemoted)
            {
                var socket = InnerSockets.FirstOrDefault(s => s.UserName == socketName);
                if (socket != null)
                {
                    var type = socket.DataType;
                    var method = GetSendDataMethod(type);
                    var arguments = new object[] { socket, data };
                    method.Invoke(this, arguments);
                }
                else
                {
                    ThrowUnknownInwardFacingInputError(socketName);
                }
            }
        }
        /// <summary>
        ///     Notifies any subscribers that an output has been received from the remote service with
        ///     a named socket for the socket to receive the output connection.
        /// </summary>
        public event EventHandler OutputReceived
        {
            // Lock-free subscribe: the combined delegate is stored only if the field still holds
            // the delegate it was built from; otherwise another thread changed it and the loop
            // rebuilds from the fresh value.
            add
            {
                EventHandler oldHandler;
                EventHandler baseHandler;
                do
                {
                    oldHandler = m_outputReceived;
                    EventHandler newHandler =
                    (EventHandler)Delegate.Combine(oldHandler, value);
                    baseHandler = Interlocked.CompareExchange(ref m_outputReceived, newHandler, oldHandler);
                } while (baseHandler != oldHandler);
            }
            remove
            {
                // Same compare-and-swap retry loop using Delegate.Remove; removing a handler that
                // is not subscribed leaves the list unchanged.
                EventHandler oldHandler;
                EventHandler baseHandler;
                do
                {
                    oldHandler = m_outputReceived;
                    EventHandler newHandler =
                        (EventHandler)Delegate.Remove(oldHandler, value);
                    baseHandler = Interlocked.CompareExchange(ref m_outputReceived, newHandler, oldHandler);
                } while (baseHandler != oldHandler);
            }
        }

        /// <summary>
        ///     Raises the <see cref="OutputReceived" /> event.
        /// </summary>
        /// <param name="socketName">The socket to be informed.</param>
        protected virtual void OnOutputReceived(string socketName)
        {
            // Signal-only output: the info carries the socket name and no data.
            var info = new RemoteFeatureGroupSendReceiveInfo(socketName);
            OnOutputReceived(info);
        }

        /// <summary>
        ///     Raises the <see cref="OutputReceived" /> event.
        /// </summary>
        /// <param name="socketName">The socket to be informed.</param>
        /// <param name="data">The data to send.</param>
        protected virtual void OnOutputReceived<T>(string socketName, T data)
        {
            // The value is turned into bytes under the formatter lock before the event is raised,
            // so subscribers get the socket name and a serialized payload.
            var formatter = GetFormatter();
            byte[] serializedData;
            lock (formatter)
            {
                serializedData = data.SerializeToBytes(formatter);
            }

            var info = new RemoteFeatureGroupSendReceiveInfo(socketName, serializedData);
            OnOutputReceived(info);
        }

        /// <summary>
        ///     Raises the <see cref="OutputReceived" /> event.
        /// </summary>
        /// <param name="info">The event information.</param>
        private void OnOutputReceived(RemoteFeatureGroupSendReceiveInfo info)
        {
            // The delegate is read once into a local, so a concurrent unsubscribe cannot null it
            // between the check and the call.
            var handler = m_outputReceived;
            if (handler != null)
            {
                handler(this, new EventArgs<RemoteFeatureGroupSendReceiveInfo>(info));
            }
        }

        [Browsable(false)]
        [StateSignature(false)]
        public ICallbackRelayer CallbackRelayer
        {
            // Resolved through GetCallbackRelayer on first read unless one was set; a null result
            // is not kept, so later reads try again. The callback handlers below call
            // GetCallbackRelayer directly instead of this property.
            get
            {
                if (m_callbackRelayer == null)
                {
                    m_callbackRelayer = GetCallbackRelayer();
                }

                return m_callbackRelayer;
            }
            set
            {
                m_callbackRelayer = value;
            }
        }

        /// <summary>
        /// Raised without an error-socket flag argument, unlike the other errors in this class.
        /// </summary>
        private void ThrowUnknownInwardFacingInputError(string socketName)
        {
            Throw(String.Format(TextResources.ErrMsg_InwardFacingSocketNotKnown, socketName));
        }

        /// <summary>
        /// Created once under SyncLock; the volatile field lets the first check run without taking
        /// the lock.
        /// </summary>
        private Dictionary<Type, MethodInfo> GetSendMethodsDictionary()
        {
            if (m_sendDataMethods == null)
            {
                lock (SyncLock)
                {
                    if (m_sendDataMethods == null)
                    {
                        m_sendDataMethods = new Dictionary<Type, MethodInfo>();
                    }
                }
            }
            return m_sendDataMethods;
        }

        /// <summary>
        /// A Dictionary is not thread-safe, so the lookup and insert share one lock on it; each
        /// data type is closed over once and then reused.
        /// </summary>
        private MethodInfo GetSendDataMethod(Type type)
        {
            var methodsDictionary = GetSendMethodsDictionary();

            MethodInfo sendMethod;
            lock (methodsDictionary)
            {
                if (!methodsDictionary.TryGetValue(type, out sendMethod))
                {
                    sendMethod = s_sendDataMethod.MakeGenericMethod(type);
                    methodsDictionary[type] = sendMethod;
                }
            }

            return sendMethod;
        }

        /// <summary>
        /// Reached only through reflection from Send. The bytes are deserialized as T under the
        /// formatter lock, and the value is sent into the inner socket after that lock is released.
        /// </summary>
        private void SendData<T>(IDataSocket<T> socket, byte[] data)
        {
            var formatter = GetFormatter();
            T castedData;
            lock (formatter)
            {
                castedData = data.DeserializeFromBytes<T>(formatter);
            }
            socket.Send(castedData);
        }

        #endregion

        #region Remote Receiving

        /// <summary>
        ///     Raises <see cref="OutputReceived" /> for the given outward facing socket.
        /// </summary>
        /// <param name="socket">The output socket.</param>
        protected override void TriggerOutwardFacingSocket(ISocket socket)
        {
            // Outward sockets do not fire anything locally here; they raise OutputReceived with
            // the socket's user name.
            OnOutputReceived(socket.UserName);
        }

        /// <summary>
        ///     Raises <see cref="OutputReceived" /> for the given outward facing socket,
        ///     passing on the data.
        /// </summary>
        /// <param name="socket">The output socket.</param>
        /// <param name="data">The data to send.</param>
        protected override void TriggerOutwardFacingSocket<T>(ISocket socket, T data)
        {
            OnOutputReceived(socket.UserName, data);
        }

        /// <summary>
        ///     Causes the internal socket of the given name to be triggered.
        /// </summary>
        /// <param name="socketName">The name of the socket to trigger.</param>
        public void OnReceive(string socketName)
        {
            // Callback entry point; the socket is triggered on a new coordinated thread, so the
            // callback returns without waiting for the triggered flow.
            var info = new RemoteFeatureGroupSendReceiveInfo(socketName);
            ThreadCoordinator.GetCoordinator().StartNewThread(OnReceive, info);
        }

        /// <summary>
        ///     Causes the internal socket of the given name to be triggered with
        ///     the given data.
        /// </summary>
        /// <param name="socketName">The name of the socket to trigger.</param>
        /// <param name="data">The data to send.</param>
        public void OnReceive(string socketName, byte[] data)
        {
            var info = new RemoteFeatureGroupSendReceiveInfo(socketName, data);
            ThreadCoordinator.GetCoordinator().StartNewThread(OnReceive, info);
        }

        /// <summary>
        /// An unknown socket name is ignored. With data, the bytes go through
        /// TriggerSocket&lt;T&gt; closed over the socket's DataType; without data, the socket is
        /// triggered as a plain signal.
        /// </summary>
        void OnReceive(object state)
        {
            var info = state as RemoteFeatureGroupSendReceiveInfo;

            var socketName = info.ConnectorName;
            var socket = GetSocket(socketName);

            if (socket != null)
            {
                if (info.HasData)
                {
                    var type = socket.DataType;
                    var method = GetTriggerSocketMethod(type);
                    var arguments = new object[] { socket, info.Data };
                    method.Invoke(this, arguments);
                }
                else
                {
                    TriggerSocket(socket);
                }
            }
        }

        /// <summary>
        /// Lazily created under SyncLock with the same double check as the send-method cache.
        /// </summary>
        private Dictionary<Type, MethodInfo> GetTriggerSocketMethodsDictionary()
        {
            if (m_triggerSocketMethods == null)
            {
                lock (SyncLock)
                {
                    if (m_triggerSocketMethods == null)
                    {
                        m_triggerSocketMethods = new Dictionary<Type, MethodInfo>();
                    }
                }
            }

            return m_triggerSocketMethods;
        }

        /// <summary>
        /// Closes TriggerSocket&lt;T&gt; once per data type and reuses it, locking the dictionary
        /// for each lookup and insert.
        /// </summary>
        private MethodInfo GetTriggerSocketMethod(Type type)
        {
            var methodsDictionary = GetTriggerSocketMethodsDictionary();

            MethodInfo method;
            lock (methodsDictionary)
            {
                if (!methodsDictionary.TryGetValue(type, out method))
                {
                    method = s_triggerSocketMethod.MakeGenericMethod(type);
                    methodsDictionary[type] = method;
                }
            }

            return method;
        }

        /// <summary>
        /// Reached only by reflection from OnReceive; after deserializing under the formatter lock,
        /// it passes the value to the typed TriggerSocket&lt;T&gt; overload.
        /// </summary>
        private void TriggerSocket<T>(ISocket socket, byte[] data)
        {
            var formatter = GetFormatter();
            T castedData;
            lock (formatter)
            {
                castedData = data.DeserializeFromBytes<T>(formatter);
            }
            TriggerSocket<T>(socket, castedData);
        }

        #endregion

        #region Interrupt Receiving

        /// <summary>
        ///     Notifies subscribers of the ErrorService that an interrupt is blocking after
        ///     a Step operation has started.
        /// </summary>
        /// <param name="hierarchicalInterruptibleName">The full name of the interruptible object.</param>
        /// <param name="threadId">The managed thread id on which the interruptible object is running.</param>
        public void OnInterruptBlocked(string[] hierarchicalInterruptibleName, int threadId)
        {
            // Names from the remote copy are rewritten into the local hierarchy before relaying;
            // without a relayer the notice is dropped.
            var callbackRelayer = GetCallbackRelayer();
            if (callbackRelayer != null)
            {
                hierarchicalInterruptibleName = GetCorrectedHierarchicalName(hierarchicalInterruptibleName);
                callbackRelayer.OnInterruptBlocked(hierarchicalInterruptibleName, threadId);
            }
        }

        /// <summary>
        ///     Notifies subscribers that an interrupt has been released.
        /// </summary>
        /// <param name="hierarchicalInterruptibleName">The full name of the interruptible object.</param>
        /// <param name="threadId">The managed thread id on which the interruptible object is running.</param>
        public void OnInterruptReleased(string[] hierarchicalInterruptibleName, int threadId)
        {
            var callbackRelayer = GetCallbackRelayer();
            if (callbackRelayer != null)
            {
                hierarchicalInterruptibleName = GetCorrectedHierarchicalName(hierarchicalInterruptibleName);
                callbackRelayer.OnInterruptReleased(hierarchicalInterruptibleName, threadId);
            }
        }

        /// <summary>
        /// RemoveRoot is applied to the remote names, then this group's own hierarchical name is
        /// put in front. For example, with local name [Root, Lab, Remote] and RemoveRoot leaving
        /// [Inner, Step1], the result is [Root, Lab, Remote, Inner, Step1].
        /// </summary>
        private string[] GetCorrectedHierarchicalName(string[] remoteComponentNames)
        {
            remoteComponentNames = RemoveRoot(remoteComponentNames);
            var localComponentNames = GetHierarchicalName().ToArray();
            // The array length is the sum of both parts; local names fill the front and remote
            // names are copied in at the offset equal to the local length.
            var composite = new string[remoteComponentNames.Length + localComponentNames.Length];
            Array.Copy(localComponentNames, composite, localComponentNames.Length);
            Array.Copy(remoteComponentNames, 0, composite, localComponentNames.Length, remoteComponentNames.Length);
            return composite;
        }

        #endregion

        #region Feature Status Receiving

        /// <summary>
        /// The error's source name is rewritten in place when present; an error without one passes
        /// through unchanged.
        /// </summary>
        public void OnError(Error error)
        {
            var callbackRelayer = GetCallbackRelayer();
            if (callbackRelayer != null)
            {
                var sourceName = error.SourceName;
                if (sourceName != null)
                {
                    error.SourceName = GetCorrectedHierarchicalName(sourceName);
                }

                callbackRelayer.OnError(error);
            }
        }

        /// <summary>
        /// Enabled, busy and loaded notices are forwarded only to a graphics client; other client
        /// modes never see them.
        /// </summary>
        public void OnEnabledChanged(string[] hierarchicalFeatureName, bool enabled)
        {
            var callbackRelayer = GetCallbackRelayer();
            if (callbackRelayer != null && callbackRelayer.ClientMode == ClientMode.GraphicsClient)
            {
                hierarchicalFeatureName = GetCorrectedHierarchicalName(hierarchicalFeatureName);
                callbackRelayer.OnEnabledChanged(hierarchicalFeatureName, enabled);
            }
        }

        /// <summary>
        /// Busy bookkeeping also runs only for a graphics client, and it uses the name as received,
        /// before it is rewritten for the relayer.
        /// </summary>
        public void OnBusyChanged(string[] hierarchicalFeatureName, bool busy)
        {
            var callbackRelayer = GetCallbackRelayer();
            if (callbackRelayer != null && callbackRelayer.ClientMode == ClientMode.GraphicsClient)
            {
                ProcessBusyChild(hierarchicalFeatureName, busy);
                hierarchicalFeatureName = GetCorrectedHierarchicalName(hierarchicalFeatureName);
                callbackRelayer.OnBusyChanged(hierarchicalFeatureName, busy);
            }
        }

        /// <summary>
        /// Only features in GetFeaturesInternal count; unknown or other features are ignored, as is
        /// every report while the busy set is null. Busy mirrors the set's size: if children A and
        /// B are busy and A reports idle, the count is 1 and Busy stays true; when B reports idle,
        /// the count is 0 and Busy turns false.
        /// </summary>
        private void ProcessBusyChild(string[] hierarchicalFeatureName, bool busy)
        {
            var feature = Find<IFeature>(hierarchicalFeatureName);
            if (feature == null || !GetFeaturesInternal().Contains(feature))
            {
                return;
            }

            var busyFeatures = m_busyFeatures;
            if (busyFeatures == null)
            {
                return;
            }

            // Locking the set makes the update and the Busy recomputation one step; adding a
            // feature already busy or removing one not in the set leaves the count as it was.
            lock (busyFeatures)
            {
                if (busy)
                {
                    busyFeatures.Add(feature);
                }
                else
                {
                    busyFeatures.Remove(feature);
                }

                Busy = busyFeatures.Count > 0;
            }
        }

        /// <summary>
        /// Loaded notices for groups inside the remote copy, renamed like the other status notices.
        /// </summary>
        public void OnLoadedChanged(string[] hierarchicalFeatureGroupName, bool loaded)
        {
            var callbackRelayer = GetCallbackRelayer();
            if (callbackRelayer != null && callbackRelayer.ClientMode == ClientMode.GraphicsClient)
            {
                hierarchicalFeatureGroupName = GetCorrectedHierarchicalName(hierarchicalFeatureGroupName);
                callbackRelayer.OnLoadedChanged(hierarchicalFeatureGroupName, loaded);
            }
        }

        /// <summary>
        /// Reports this group's own load state under its local name, so no renaming is needed.
        /// </summary>
        private void OnThisRemoteFeatureGroupLoadedChanged(bool loaded)
        {
            var callbackRelayer = GetCallbackRelayer();
            if (callbackRelayer != null && callbackRelayer.ClientMode == ClientMode.GraphicsClient)
            {
                callbackRelayer.OnLoadedChanged(GetHierarchicalName().ToArray(), loaded);
            }
        }

        /// <summary>
        /// Text written by the remote copy is passed straight to the relayer.
        /// </summary>
        public void OnWrite(string value)
        {
            var callbackRelayer = GetCallbackRelayer();
            if (callbackRelayer != null)
            {
                callbackRelayer.OnWrite(value);
            }
        }

        #endregion

        #region Other Receiving

        /// <summary>
        ///     Notifies the proxy that the remote session has ended, and unloads
        ///     the feature group.
        /// </summary>
        public void OnSessionEnded(SessionEndReason reason)
        {
            // The end of the session is logged here, and the unload runs on a new coordinated
            // thread, so the callback returns without waiting for Unload, which itself calls the
            // proxy.
            WriteRemoteSessionEndedMessage(Name, reason);
            ThreadCoordinator.GetCoordinator().StartNewThread(Unload, null);
        }

        /// <summary>
        /// Does nothing; a call that completes is its only result.
        /// </summary>
        public void Ping()
        {
        }

        /// <summary>
        /// Adapter with the thread-start signature used by OnSessionEnded.
        /// </summary>
        void Unload(object state)
        {
            Unload();
        }

        #endregion

        #region Remote Control

        /// <summary>
        /// Each remote-control call is forwarded only while a remote copy is loaded and is dropped
        /// silently otherwise.
        /// </summary>
        public void Pause()
        {
            if (IsRemoteLoaded)
            {
                m_proxy.Pause();
            }
        }

        public void Step()
        {
            if (IsRemoteLoaded)
            {
                m_proxy.Step();
            }
        }

        /// <summary>
        /// Interruptible names are passed on as given; unlike names arriving in callbacks, they are
        /// not rewritten on the way out.
        /// </summary>
        public void Step(string[] hierarchicalInterruptibleName)
        {
            if (IsRemoteLoaded)
            {
                m_proxy.Step(hierarchicalInterruptibleName);
            }
        }

        public void Step(string[] hierarchicalInterruptibleName, int threadId)
        {
            if (IsRemoteLoaded)
            {
                m_proxy.Step(hierarchicalInterruptibleName, threadId);
            }
        }

        public void Resume()
        {
            if (IsRemoteLoaded)
            {
                m_proxy.Resume();
            }
        }

        public void Resume(string[] hierarchicalInterruptibleName)
        {
            if (IsRemoteLoaded)
            {
                m_proxy.Resume(hierarchicalInterruptibleName);
            }
        }

        public void Resume(string[] hierarchicalInterruptibleName, int threadId)
        {
            if (IsRemoteLoaded)
            {
                m_proxy.Resume(hierarchicalInterruptibleName, threadId);
            }
        }

        /// <summary>
        /// Returns whether the request was forwarded, not whether the remote copy applied it; the
        /// encoded behaviour is passed on untouched.
        /// </summary>
        public bool SetInterrupt(string[] hierarchicalInterruptibleName, byte[] binaryEncodedInterruptBehaviour)
        {
            var success = IsRemoteLoaded;
            if (success)
            {
                m_proxy.SetInterrupt(hierarchicalInterruptibleName, binaryEncodedInterruptBehaviour);
            }
            return success;
        }

        /// <summary>
        /// Same contract as SetInterrupt: true only when the call reached the proxy.
        /// </summary>
        public bool ClearInterrupt(string[] hierarchicalInterruptibleName)
        {
            var success = IsRemoteLoaded;
            if (success)
            {
                m_proxy.ClearInterrupt(hierarchicalInterruptibleName);
            }
            return success;
        }

        #endregion

        #region Remote Property Access

        /// <summary>
        /// Null when no remote copy is loaded.
        /// </summary>
        public ThreadData GetData(string[] hierarchicalInterruptibleName, int threadId)
        {
            if (!IsRemoteLoaded)
            {
                return null;
            }

            return m_proxy.GetData(hierarchicalInterruptibleName, threadId);
        }

        /// <summary>
        /// Null, not an empty array, when no remote copy is loaded.
        /// </summary>
        public ThreadData[] GetPropertyValues(string[] hierarchicalInterruptibleName, int threadId, string[] hierarchicalParentPropertyName)
        {
            if (!IsRemoteLoaded)
            {
                return null;
            }

            return m_proxy.GetPropertyValues(hierarchicalInterruptibleName, threadId, hierarchicalParentPropertyName);
        }

        /// <summary>
        /// A group that is not loaded returns a result with Succeeded false instead of null.
        /// </summary>
        public SetDataResult SetData(string[] hierarchicalInterruptibleName, int threadId, string[] hierarchicalPropertyName, string data)
        {
            SetDataResult result;
            if (IsRemoteLoaded)
            {
                result = m_proxy.SetData(hierarchicalInterruptibleName, threadId, hierarchicalPropertyName, data);
            }
            else
            {
                result = new SetDataResult {Succeeded = false};
            }
            return result;
        }
        #endregion

        #region Utilities

        /// <summary>
        ///     Gets the client mode from the callback service instance.
        /// </summary>
        /// <returns>The client mode.</returns>
        private ClientMode GetClientMode()
        {
            // Unknown when there is no callback relayer; this is the mode sent with the serialized
            // group during a load.
            ClientMode mode;

            var relayer = GetCallbackRelayer();
            if (relayer == null)
            {
                mode = ClientMode.Unknown;
            }
            else
            {
                mode = relayer.ClientMode;
            }

            return mode;
        }

        /// <summary>
        /// Traced at Verbose level under this class's category with fixed numeric arguments.
        /// </summary>
        static void WriteProxyLoadedMessage(string name)
        {
            var message = String.Format("Remote feature group '{0}' loaded into target domain.", name);
            LabHelper.Write(message, s_labCategory, 5, 1, TraceEventType.Verbose);
        }

        /// <summary>
        /// The reason text completes the sentence: for TimedOut and a group named G the message
        /// ends "has ended because it timed out."
        /// </summary>
        static void WriteRemoteSessionEndedMessage(string name, SessionEndReason reason)
        {
            string causalText = GetSessionEndText(reason);
            var message = String.Format("The session containing remote feature group '{0}' has ended {1}.", name, causalText);
            LabHelper.Write(message, s_labCategory, 5, 2, TraceEventType.Verbose);
        }

        /// <summary>
        /// Any reason without its own case gets the unspecified wording.
        /// </summary>
        static string GetSessionEndText(SessionEndReason reason)
        {
            string causalText;
            switch (reason)
            {
                case SessionEndReason.TimedOut:
                    causalText = "because it timed out";
                    break;
                case SessionEndReason.Aborted:
                    causalText = "because the remote feature group was aborted";
                    break;
                case SessionEndReason.ErrorIterationsExceeded:
                    causalText = "because the number of errors has exceeded the number permitted by session privileges";
                    break;
                case SessionEndReason.RemoteGroupUnloaded:
                    causalText = "because an Unload instruction was received";
                    break;
                default:
                    causalText = "for an unspecified reason";
                    break;
            }

            return causalText;
        }

        #endregion

    }
}
