/*
 * Drives a duplex WCF service of contract T for a runtime, in one of three ways. It can host the
 * service in this process, connect to a given address and binding, or use a named endpoint
 * configuration. Each request goes through PerformServiceAction. That method checks disposal and
 * the licence, builds the channel and its ping monitor on first use, and runs the action on the
 * channel. Service callbacks arrive through a nested callback object and are routed to virtual
 * hooks that subclasses override. A session end or a channel fault gives up the channel, and one
 * lock guards the proxy, the count of calls in progress and any channel waiting to close.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.Serialization;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.ServiceTypes;
using DALLETRA.Common.Wcf;
using System.ServiceModel.Description;

namespace DALLETRA.FrameworkAdapter
{
    public abstract class ProjectRuntimeAdapterBase<T> : RuntimeCore where T : IBasicProjectService
    {
        /// <summary>
        /// Guards m_serviceProxy, m_serviceMonitor, m_callsInProgress and m_channelToClose, which
        /// callers and concurrent service callbacks all touch.
        /// </summary>
        private object m_lockObj = new Object();
        /// <summary>
        /// True only for the parameterless constructor; Initialise then opens a ServiceHost in this
        /// process at the default address and binding before connecting to it.
        /// </summary>
        private bool m_inProcHostRequired;
        private string m_hostEndpointUri;
        private Binding m_hostBinding;
        private string m_endpointConfigurationName;
        /// <summary>
        /// Read only when the in-process host is created, so changing it after the first call does
        /// not affect a host that is already open.
        /// </summary>
        private bool m_includeExceptionDetailInServiceFaults = true;

        protected ProjectRuntimeAdapterBase()
        {
            m_inProcHostRequired = true;
        }

        /// <summary>
        /// Connects to an existing host; both arguments are required, so Initialise never falls
        /// back to the default address or binding.
        /// </summary>
        protected ProjectRuntimeAdapterBase(string hostEndpointUri, Binding binding)
        {
            if (hostEndpointUri == null)
                throw new ArgumentNullException("hostEndpointUri");
            if (binding == null)
                throw new ArgumentNullException("binding");

            m_hostEndpointUri = hostEndpointUri;
            m_hostBinding = binding;
            m_inProcHostRequired = false;
        }

        /// <summary>
        /// A null name is not rejected; Initialise then uses the default address and binding
        /// without starting an in-process host.
        /// </summary>
        protected ProjectRuntimeAdapterBase(string endpointConfigurationName)
        {
            m_endpointConfigurationName = endpointConfigurationName;
            m_inProcHostRequired = false;
        }

        /// <summary>
        /// Reports the licence message and gives up the current channel and monitor; the channel
        /// closes once any calls in progress have returned.
        /// </summary>
        protected override void OnLicenceInvalidated()
        {
            WriteLine(TextResources.MessageBox_Text_InvalidLicence);
            StopService();
        }

        private Uri m_endpointAddress;

        /// <summary>
        /// Built once and cached, so an override of CreateDefaultEndpointUri is consulted only on
        /// the first call and only when no address was given; a malformed string throws
        /// UriFormatException here.
        /// </summary>
        private Uri GetEndpointAddress()
        {
            if (m_endpointAddress == null)
            {
                var uriString = m_hostEndpointUri ?? CreateDefaultEndpointUri();
                m_endpointAddress = new Uri(uriString);
            }
            return m_endpointAddress;
        }

        protected virtual string CreateDefaultEndpointUri()
        {
            return ServiceHostProcessManager.CreateUri();
        }

        private Binding m_binding;

        /// <summary>
        /// Cached like the address; a binding passed to the constructor always wins over
        /// CreateDefaultBinding.
        /// </summary>
        private Binding GetBinding()
        {
            if (m_binding == null)
            {
                m_binding = m_hostBinding ?? CreateDefaultBinding();
            }
            return m_binding;
        }

        protected virtual Binding CreateDefaultBinding()
        {
            // The same configured binding that the default endpoint address is made for.
            return BindingHelper.CreateBinding(ServiceHostProcessManager.BindingConfigurationName);
        }

        /// <summary>
        /// Throws ObjectDisposedException once disposed, then checks the licence, and only then
        /// touches the channel.
        /// </summary>
        protected void PerformServiceAction(Action<T> action)
        {
            CheckDisposed();
            CheckLicence();

            CallService(action);
        }

        /// <summary>
        /// Runs the action on the channel. A session that ends while a call waits for its reply
        /// closes the channel only once the last such call has returned, so no reply is lost.
        /// </summary>
        private void CallService(Action<T> action)
        {
            // Both values are reset before each call, so after it they reflect only this call;
            // OnError and OnSessionEnded may set them while the action runs.
            LastOperationStatus = OperationStatus.Ok;
            ErrorsEncountered = false;

            // Fetched before the count is raised, so if building the channel throws, the exception
            // reaches the caller and the count stays unchanged.
            var proxy = GetServiceProxy();
            // A nonzero count makes StopService park the channel in m_channelToClose instead of
            // closing it under a pending reply.
            lock (m_lockObj)
                m_callsInProgress++;

            // A ChannelTerminatedException from the action is swallowed and the call returns
            // normally; other exceptions propagate after the finally block.
            try
            {
                action(proxy);
            }
            catch (ChannelTerminatedException) { }
            finally
            {
                ICommunicationObject channel = null;
                lock (m_lockObj)
                {
                    // Only the last call to finish takes the parked channel. For example, if two
                    // calls are running when a session ends, the first to finish takes the count
                    // from 2 to 1 and leaves the channel; the second takes it from 1 to 0 and
                    // closes it, outside the lock.
                    if (--m_callsInProgress == 0)
                    {
                        channel = m_channelToClose;
                        m_channelToClose = null;
                    }
                }
                Close(channel);
            }
        }

        private int m_callsInProgress;
        private ICommunicationObject m_channelToClose;

        public bool ErrorsEncountered { get; private set; }

        private T m_serviceProxy;
        /// <summary>
        /// Creates the channel under the lock, so concurrent first calls build only one; if
        /// Initialise throws, CleanUp drops any partial channel and monitor and disposes the host,
        /// and the next call starts again.
        /// </summary>
        private T GetServiceProxy()
        {
            lock (m_lockObj)
            {
                if (m_serviceProxy == null)
                {
                    try
                    {
                        Initialise();
                    }
                    catch
                    {
                        CleanUp();
                        throw;
                    }
                }
                return m_serviceProxy;
            }
        }

        private void Initialise()
        {
            // The callback object is the client side of the duplex contract and forwards each
            // message to this adapter.
            var callback = new AdapterCallback(this);
            var instanceContext = new InstanceContext(callback);

            DuplexChannelFactory<T> cf;

            // The address-and-binding path serves both the in-process case and the
            // explicit-address case; the configuration path relies on the name alone.
            if (m_inProcHostRequired || m_endpointConfigurationName == null)
            {
                var endpointAddress = GetEndpointAddress();
                var binding = GetBinding();

                // The host is created only once and reused when a new channel is built after a
                // fault or session end; it is disposed in CleanUp or Dispose.
                if (m_serviceHost == null && m_inProcHostRequired)
                {
                    m_serviceHost = CreateAndOpenInProcService(endpointAddress, binding);
                }

                var epa = new EndpointAddress(endpointAddress);
                cf = new DuplexChannelFactory<T>(instanceContext, binding, epa);
            }
            else
            {
                cf = new DuplexChannelFactory<T>(instanceContext, m_endpointConfigurationName);
            }

            // Done before CreateChannel, which opens the factory.
            SetMaxItemsInObjectGraph(cf);

            m_serviceProxy = cf.CreateChannel();
            // Subscribing to Faulted lets a broken channel be dropped so the next call reconnects;
            // the cast to IPingService throws InvalidCastException if the channel does not
            // implement it.
            MonitorChannelFault((ICommunicationObject)m_serviceProxy, true);
            m_serviceMonitor = CreateServiceMonitor((IPingService)m_serviceProxy);
        }

        /// <summary>
        /// Lifts the graph-size limit on every operation that carries a DataContractSerializer
        /// behaviour, so large replies are not rejected; other operations are left as they are.
        /// </summary>
        private static void SetMaxItemsInObjectGraph(ChannelFactory cf)
        {
            foreach (var op in cf.Endpoint.Contract.Operations)
            {
                var dsob = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (dsob != null)
                {
                    dsob.MaxItemsInObjectGraph = int.MaxValue;
                }
            }
        }

        private DALLETRA.TransformFramework.ServiceMonitor m_serviceMonitor;

        /// <summary>
        /// PingIntervalSeconds is converted to milliseconds; for example, 30 becomes 30000.
        /// </summary>
        private DALLETRA.TransformFramework.ServiceMonitor CreateServiceMonitor(IPingService proxy)
        {
            var intervalMilliseconds = PingIntervalSeconds * 1000;
            return new DALLETRA.TransformFramework.ServiceMonitor(proxy, intervalMilliseconds);
        }

        /// <summary>
        /// Reached only when Initialise fails; StopService re-enters m_lockObj, which Monitor
        /// allows on the same thread.
        /// </summary>
        private void CleanUp()
        {
            StopService();
            Dispose(m_serviceHost);
            m_serviceHost = null;
        }

        public bool IncludeExceptionDetailInServiceFaults
        {
            get { return m_includeExceptionDetailInServiceFaults; }
            set { m_includeExceptionDetailInServiceFaults = value; }
        }

        private ServiceHost m_serviceHost;
        /// <summary>
        /// Hosts ControllerFacade for contract T on the same address and binding the client dials;
        /// if Open throws, the exception travels back through GetServiceProxy to CleanUp.
        /// </summary>
        private ServiceHost CreateAndOpenInProcService(Uri address, Binding binding)
        {
            ServiceHost serviceHost = new SelfDescribingServiceHost(typeof(ControllerFacade), IncludeExceptionDetailInServiceFaults);
            serviceHost.AddServiceEndpoint(typeof(T), binding, address);
            serviceHost.Open();
            return serviceHost;
        }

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
        /// Clears the cached proxy and monitor so the next PerformServiceAction builds a new
        /// channel, then informs the subclass.
        /// </summary>
        private void CommunicationObject_Faulted(object sender, EventArgs e)
        {
            RelinquishServiceProxy((ICommunicationObject)m_serviceProxy);

            ChannelFaulted();
        }

        /// <summary>
        /// Runs on whatever thread raises the channel's Faulted event.
        /// </summary>
        protected abstract void ChannelFaulted();

        /// <summary>
        /// A null object becomes null rather than bytes; Deserialise uses the same
        /// RemotingFormatter, so both ends must agree on it.
        /// </summary>
        protected byte[] Serialise(object obj)
        {
            if (obj == null)
                return null;

            return SerializationUtil.SerializeToBytes(obj, RemotingFormatter);
        }

        private object Deserialise(byte[] bytes)
        {
            return SerializationUtil.DeserializeFromBytes<object>(bytes, RemotingFormatter);
        }

        protected virtual void OnSignalReceived()
        {
            WriteLine(TextResources.Runtime_ExitSignalReceived);
        }

        /// <summary>
        /// Receives the raw callback bytes, turns them back into an object and hands it to the
        /// virtual overload.
        /// </summary>
        private void OnDataReceived(byte[] outputData)
        {
            var obj = Deserialise(outputData);
            OnDataReceived(obj);
        }

        protected virtual void OnDataReceived(object obj)
        {
            WriteLine(String.Format(TextResources.Runtime_ExitDataReceived, obj));
        }

        /// <summary>
        /// Sets the flag that callers read after PerformServiceAction; the next CallService clears
        /// it.
        /// </summary>
        protected virtual void OnError(Error error)
        {
            ErrorsEncountered = true;

            var errorDescription = ServiceCallbackHelper.GetErrorDescription(error);

            WriteLine(errorDescription);
        }

        /// <summary>
        /// Records the status first, then gives up the channel (deferring the close if a call is
        /// still waiting), and only then writes the text and runs the subclass hook.
        /// </summary>
        private void OnSessionEnded(SessionEndReason reason)
        {
            LastOperationStatus = MapSessionEndReason(reason);

            StopService();

            var sessionEndText = ServiceCallbackHelper.GetSessionEndText(reason);

            WriteLine(sessionEndText);
            SessionEnded(reason);
        }

        protected OperationStatus LastOperationStatus { get; private set; }

        /// <summary>
        /// Any reason not listed maps to ServiceEndUnknown.
        /// </summary>
        private OperationStatus MapSessionEndReason(SessionEndReason reason)
        {
            switch(reason)
            {
                case SessionEndReason.Completed:
                    return OperationStatus.Ok;
                case SessionEndReason.Aborted:
                    return OperationStatus.Aborted;
                case SessionEndReason.ProjectTimedOut:
                    return OperationStatus.ServiceTimedOut;
                case SessionEndReason.ErrorIterationsExceeded:
                    return OperationStatus.ErrorIterationsExceeded;
                case SessionEndReason.StartupDataMissing:
                    return OperationStatus.StartupDataMissing;
                case SessionEndReason.StartupDataConversionProblem:
                    return OperationStatus.StartupDataConversionProblem;
                default:
                    return OperationStatus.ServiceEndUnknown;
            }
        }

        protected virtual void SessionEnded(SessionEndReason reason) { }

        protected virtual void OnInterruptBlocked(string[] hierarchicalInterruptibleName, int threadId) { }

        protected virtual void OnInterruptReleased(string[] hierarchicalInterruptibleName, int threadId) { }

        protected virtual void OnEnabledChanged(string[] hierarchicalFeatureName, bool enabled) { }

        protected virtual void OnBusyChanged(string[] hierarchicalFeatureName, bool busy) { }

        protected virtual void OnLoadedChanged(string[] hierarchicalFeatureGroupName, bool loaded) { }

        /// <summary>
        /// Unsubscribing first stops a later fault on this dropped channel from clearing a newer
        /// proxy; the monitor is disposed only if it implements IDisposable.
        /// </summary>
        private void RelinquishServiceProxy(ICommunicationObject obj)
        {
            lock (m_lockObj)
            {
                MonitorChannelFault(obj, false);
                m_serviceProxy = default(T);
                Dispose(m_serviceMonitor);
                m_serviceMonitor = null;
            }
        }

        /// <summary>
        /// Gives up the channel and its monitor; the channel closes in the background, because this
        /// may run inside one of its own callbacks, and not before the calls in progress return.
        /// </summary>
        private void StopService()
        {
            // Null when no channel exists, in which case Close does nothing.
            var channel = m_serviceProxy as ICommunicationObject;
            RelinquishServiceProxy(channel);
            lock (m_lockObj)
            {
                if (m_callsInProgress > 0)
                {
                    // Keeps a channel parked earlier if there is no current one, so a second
                    // StopService does not lose it.
                    m_channelToClose = channel ?? m_channelToClose;
                    return;
                }
            }
            Close(channel);
        }

        /// <summary>
        /// Closes asynchronously; if starting or finishing the close throws, the channel is aborted
        /// instead.
        /// </summary>
        private static void Close(ICommunicationObject channel)
        {
            if (channel != null)
            {
                try
                {
                    channel.BeginClose(ar =>
                    {
                        try { channel.EndClose(ar); }
                        catch { channel.Abort(); }
                    }, null);
                }
                catch
                {
                    channel.Abort();
                }
            }
        }

        /// <summary>
        /// Disposes obj only when it implements IDisposable; null or a non-disposable object is a
        /// no-op, because using accepts null.
        /// </summary>
        private void Dispose(object obj)
        {
            using (obj as IDisposable) { }
        }

        public bool Disposed { get; private set; }

        protected void CheckDisposed()
        {
            if (Disposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The body runs once. Managed disposal covers the in-process host, and any later
        /// PerformServiceAction throws ObjectDisposedException.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    Dispose(m_serviceHost);
                }

                Disposed = true;
            }
        }

        /// <summary>
        /// Multiple concurrency lets callbacks arrive while a call is still waiting for its reply,
        /// and on several threads at once, which is why the adapter's shared state is locked.
        /// </summary>
        [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
        private sealed class AdapterCallback : IFullProjectStatusServiceCallback
        {
            private ProjectRuntimeAdapterBase<T> m_adapter;

            public AdapterCallback(ProjectRuntimeAdapterBase<T> adapter)
            {
                m_adapter = adapter;
            }

            public void OnSignalReceived()
            {
                m_adapter.OnSignalReceived();
            }

            public void OnDataReceived(byte[] outputData)
            {
                m_adapter.OnDataReceived(outputData);
            }

            public void OnError(Error error)
            {
                m_adapter.OnError(error);
            }

            public void OnWrite(string value)
            {
                m_adapter.OnWrite(value);
            }

            public void OnSessionEnded(SessionEndReason reason)
            {
                m_adapter.OnSessionEnded(reason);
            }

            /// <summary>
            /// Returning is the whole answer to a ping.
            /// </summary>
            public void Ping()
            {
            }

            public void OnInterruptBlocked(string[] hierarchicalInterruptibleName, int threadId)
            {
                m_adapter.OnInterruptBlocked(hierarchicalInterruptibleName, threadId);
            }

            public void OnInterruptReleased(string[] hierarchicalInterruptibleName, int threadId)
            {
                m_adapter.OnInterruptReleased(hierarchicalInterruptibleName, threadId);
            }

            public void OnEnabledChanged(string[] hierarchicalFeatureName, bool enabled)
            {
                m_adapter.OnEnabledChanged(hierarchicalFeatureName, enabled);
            }

            public void OnBusyChanged(string[] hierarchicalFeatureName, bool busy)
            {
                m_adapter.OnBusyChanged(hierarchicalFeatureName, busy);
            }

            public void OnLoadedChanged(string[] hierarchicalFeatureGroupName, bool loaded)
            {
                m_adapter.OnLoadedChanged(hierarchicalFeatureGroupName, loaded);
            }
        }
    }
}
