/*
 * Remoted server object that a client drives to load features, pause, step and resume
 * interruptible components, set their interrupt behaviours, and read or edit per-thread data. The
 * constructor builds a remoting formatter, a console-output relay, the caller's session privileges
 * and a thread coordinator. Events from these sources are forwarded to the client through a
 * ControllerFacade given by SetFacade: coordinator errors, privilege timeouts and interrupt block
 * or release. Every call to the facade goes through PerformFacadeAction, which skips an absent or
 * inactive facade and disposes the controller when remoting fails. Subclasses supply Load, Unload
 * and Finder, and call InitialiseInterrupts and CleanupInterrupts to attach and detach the
 * interrupt handlers.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Threading;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.Extensions;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.Logging;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Privileges;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;

namespace DALLETRA.TransformFramework.ServiceTypes
{
    /// <summary>
    /// Derives from MarshalByRefObject, so remote clients call this instance through a proxy rather
    /// than receiving a copy.
    /// </summary>
    public abstract class Controller : MarshalByRefObject, 
        ILoaderService, IPingService, IInterruptService, ICallbackRelayer, IInterruptServiceCallback,
        IErrorServiceCallback, IStatusServiceCallback, IOutputServiceCallback,
        IDisposable
    {
        private static readonly string s_labCategory = "Controller";
        /// <summary>
        /// Guards m_coordinator and m_privileges, so a replacement and its event rewiring happen as
        /// one step.
        /// </summary>
        private readonly object m_lockObj = new object();
        /// <summary>
        /// Separate from m_lockObj, so Dispose calls are serialised without holding the property
        /// lock for the whole teardown.
        /// </summary>
        private readonly object m_disposeLock = new object();
        /// <summary>
        /// Second choice in Deserialize, used only when decoding with s_remotingContext throws.
        /// </summary>
        private GenericNormalisingBinaryFormatter m_formatter;
        private RemoteOutputStringWriter m_remoteWriter;
        private ThreadCoordinator m_coordinator;
        private SessionPrivileges m_privileges;
		private static readonly StreamingContext s_remotingContext = 
			new StreamingContext(StreamingContextStates.Remoting);

        /// <summary>
        /// Runs once, before the first Controller is created, so the known-type metadata is
        /// registered before any payload is deserialized.
        /// </summary>
        static Controller()
        {
            DALLETRA.Common.TypeAttributeMetadataAdder.AddKnownTypeAttributeMetadata();
        }

        protected Controller()
        {
            // Pairs the remoting streaming context with a cross-platform surrogate selector. This
            // is the fallback that Deserialize uses for data the plain remoting-context call
            // cannot read.
            GenericNormalisingBinaryFormatter formatter = new GenericNormalisingBinaryFormatter()
            {
                Context = new StreamingContext(StreamingContextStates.Remoting),
                SurrogateSelector = new CrossPlatformSurrogateSelector()
            };
            m_formatter = formatter;

            // The writer gets this instance as its callback, and OnWrite passes captured text on
            // to the facade.
            ReplaceConsoleOutputStream();

            // Privileges are bound to the principal of the thread that creates the controller.
            // GetSessionPrivileges throws when none exist, so construction fails for an unknown
            // identity.
            string identityName = Thread.CurrentPrincipal.Identity.Name;
            Privileges = GetSessionPrivileges(identityName);

            // Assigned through the property so that ErrorThrown is subscribed at once.
            Coordinator = ThreadCoordinator.GetCoordinator();
        }

        /// <summary>
        /// Returning null gives this remoted object an unlimited lifetime, so it stays reachable
        /// while a client is idle between calls.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            // This method overrides the default lease of 5 minutes.
             return null;
        }

        private void ReplaceConsoleOutputStream()
        {
            // We want to copy any text written to the console to the user's application desktop
            m_remoteWriter = new RemoteOutputStringWriter() { Callback = this };
        }

        private void DisposeOfRemoteOutputStringWriter()
        {
            // Copied to a local before the null test and the Dispose call.
            RemoteOutputStringWriter remoteWriter = m_remoteWriter;
            if (remoteWriter != null)
            {
                remoteWriter.Dispose();
            }
        }


        #region Thread coordinator

        protected ThreadCoordinator Coordinator
        {
            get
            {
                lock (m_lockObj)
                {
                    return m_coordinator;
                }
            }
            // Replacing the coordinator disposes the old one and subscribes ErrorThrown on the new
            // one. Assigning the current instance again does nothing, so it is neither disposed
            // nor subscribed twice. Assigning null, as Dispose does, only disposes.
            private set
            {
                lock (m_lockObj)
                {
                    if (m_coordinator != value)
                    {
                        if (m_coordinator != null)
                        {
                            m_coordinator.Dispose();
                        }

                        m_coordinator = value;

                        if (m_coordinator != null)
                        {
                            m_coordinator.ErrorThrown += Coordinator_ErrorThrown;
                        }
                    }
                }
            }
        }

        #endregion


        #region Session privileges

        protected SessionPrivileges Privileges
        {
            get
            {
                lock (m_lockObj)
                {
                    return m_privileges;
                }
            }
            // Moves the SessionTimedOut subscription to the new object. Assigning null during
            // Dispose detaches it, so a later timeout no longer closes the session.
            private set
            {
                lock (m_lockObj)
                {
                    if (m_privileges != value)
                    {
                        if (m_privileges != null)
                        {
                            m_privileges.SessionTimedOut -= Privileges_SessionTimedOut;
                        }

                        m_privileges = value;

                        if (m_privileges != null)
                        {
                            m_privileges.SessionTimedOut += Privileges_SessionTimedOut;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the shared PrivilegeAcquirer for this identity. A null answer becomes an
        /// ApplicationException that names the identity.
        /// </summary>
        private SessionPrivileges GetSessionPrivileges(string identityName)
        {
            PrivilegeAcquirer acq = PrivilegeAcquirer.GetPrivilegeAcquirer();
            SessionPrivileges sessionPrivileges = acq.GetSessionPrivileges(identityName);
            if (sessionPrivileges == null)
            {
                throw new ApplicationException(string.Format("The session privileges for identity '{0}' could not be found", identityName));
            }

            return sessionPrivileges;
        }

        /// <summary>
        /// A privilege timeout ends the client session with reason TimedOut through the facade.
        /// </summary>
        private void Privileges_SessionTimedOut(object sender, EventArgs e)
        {
            CloseService(SessionEndReason.TimedOut);
        }

        #endregion


        /// <summary>
        /// Subclass contract for loading a feature sent as bytes in a given client mode, and for
        /// unloading it.
        /// </summary>
        public abstract void Load(ClientMode mode, byte[] binaryEncodedFeature);
        public abstract void Unload();

        /// <summary>
        /// Turns the client's ObjRef into a proxy and casts it. The cast throws if the remote
        /// object is not a ControllerFacade. Until this runs, Facade is null and every facade
        /// action is skipped.
        /// </summary>
        public void SetFacade(ObjRef facade)
        {
            object unmarshalledObject = RemotingServices.Unmarshal(facade);
            Facade = (ControllerFacade)unmarshalledObject;
        }

        protected ControllerFacade Facade { get; private set; }


        #region IPingService members

        /// <summary>
        /// The body is empty because a call that completes already shows the client that the
        /// controller is reachable.
        /// </summary>
        public void Ping()
        {
            /* Do nothing */
        }

        #endregion


        #region IInterruptService members

        /// <summary>
        /// Acts on InterruptManager's global state, not on a single component.
        /// </summary>
        public void Pause()
        {
            InterruptManager.PauseAll();
        }


        public void Step()
        {
            InterruptManager.StepAll();
        }

        /// <summary>
        /// Resolves the component through Finder. An unknown name, or a null Finder, makes the call
        /// do nothing.
        /// </summary>
        public void Step(string[] hierarchicalInterruptibleName)
        {
            IInterruptible interruptible = Find<IInterruptible>(Finder, hierarchicalInterruptibleName);
            if (interruptible != null)
            {
                InterruptManager.StepAll(interruptible);
            }
        }

        /// <summary>
        /// Same lookup as above, but it also passes the thread id to InterruptManager.
        /// </summary>
        public void Step(string[] hierarchicalInterruptibleName, int threadId)
        {
            IInterruptible interruptible = Find<IInterruptible>(Finder, hierarchicalInterruptibleName);
            if (interruptible != null)
            {
                InterruptManager.StepAll(interruptible, threadId);
            }
        }


        public void Resume()
        {
            InterruptManager.ResumeAll();
        }

        public void Resume(string[] hierarchicalInterruptibleName)
        {
            IInterruptible interruptible = Find<IInterruptible>(Finder, hierarchicalInterruptibleName);
            if (interruptible != null)
            {
                InterruptManager.ResumeAll(interruptible);
            }
        }

        public void Resume(string[] hierarchicalInterruptibleName, int threadId)
        {
            IInterruptible interruptible = Find<IInterruptible>(Finder, hierarchicalInterruptibleName);
            if (interruptible != null)
            {
                InterruptManager.ResumeAll(interruptible, threadId);
            }
        }

        /// <summary>
        /// The bytes are decoded only after the component is found, so a payload for an unknown
        /// name is never deserialized.
        /// </summary>
        public void SetInterrupt(string[] hierarchicalInterruptibleName, byte[] binaryEncodedInterruptBehaviour)
        {
            IInterruptible interruptible = Find<IInterruptible>(Finder, hierarchicalInterruptibleName);
            if (interruptible != null)
            {
                IInterruptBehaviour interruptBehaviour = Deserialize<IInterruptBehaviour>(binaryEncodedInterruptBehaviour);
                interruptible.InterruptBehaviour = interruptBehaviour;
            }
        }

        /// <summary>
        /// Setting the behaviour to null removes any interrupt set earlier by SetInterrupt.
        /// </summary>
        public void ClearInterrupt(string[] hierarchicalInterruptibleName)
        {
            IInterruptible interruptible = Find<IInterruptible>(Finder, hierarchicalInterruptibleName);
            if (interruptible != null)
            {
                interruptible.InterruptBehaviour = null;
            }
        }

        /// <summary>
        /// Returns null, rather than throwing, when the name does not resolve.
        /// </summary>
        public ThreadData GetData(string[] hierarchicalInterruptibleName, int threadId)
        {
            IInterruptible interruptible = Find<IInterruptible>(Finder, hierarchicalInterruptibleName);
            if (interruptible != null)
            {
                return interruptible.GetData(threadId);
            }

            return null;
        }

        /// <summary>
        /// Returns null when the component is not found, otherwise the component's values for the
        /// given thread and parent property path.
        /// </summary>
        public ThreadData[] GetPropertyValues(string[] hierarchicalInterruptibleName, int threadId, string[] hierarchicalParentPropertyName)
        {
            IInterruptible interruptible = Find<IInterruptible>(Finder, hierarchicalInterruptibleName);
            if (interruptible != null)
            {
                return interruptible.GetPropertyValues(threadId, hierarchicalParentPropertyName);
            }

            return null;
        }

        /// <summary>
        /// An unknown component gives a failed result with null values instead of an exception, so
        /// the client always gets a SetDataResult.
        /// </summary>
        public SetDataResult SetData(string[] hierarchicalInterruptibleName, int threadId, string[] hierarchicalPropertyName, string data)
        {
            IInterruptible interruptible = Find<IInterruptible>(Finder, hierarchicalInterruptibleName);
            if (interruptible != null)
            {
                return interruptible.SetData(threadId, hierarchicalPropertyName, data);
            }

            return new SetDataResult()
            {
                Succeeded = false,
                UpdatedValue = null,
                UpdatedFormattedValue = null
            };
        }
        #endregion


        /// <summary>
        /// A null finder yields null for the class type T, so callers only need their own null
        /// check on the result.
        /// </summary>
        protected static T Find<T>(IHierarchicalComponentFinder finder, string[] hierarchicalName) where T : class
        {
            if (finder == null)
            {
                return default(T);
            }

            return finder.Find<T>(hierarchicalName);
        }
        protected abstract IHierarchicalComponentFinder Finder { get; }

        #region Interrupt and error registration/reception

        /// <summary>
        /// Clears earlier interrupt state first. In Interactive mode it subscribes to
        /// InterruptManager's events and asks the group to register its interrupt managers; in
        /// other modes it disables every interrupt. The events are reached through the type, so the
        /// subscriptions keep this controller referenced until CleanupInterrupts removes them.
        /// </summary>
        protected void InitialiseInterrupts(IFeatureGroup group)
        {
            InterruptManager.Clear();
            // ClientMode is read here, so a subclass must set it before calling.
            if (ClientMode == ClientMode.Interactive)
            {
                InterruptManager.InterruptBlocked += InterruptManager_InterruptBlocked;
                InterruptManager.InterruptReleased += InterruptManager_InterruptReleased;

                group.RegisterInterruptManagers();
            }
            else
            {
                InterruptManager.AllDisabled = true;
            }
        }

        protected void CleanupInterrupts(IInterruptFacilitator facilitator)
        {
            InterruptManager.InterruptBlocked -= InterruptManager_InterruptBlocked;
            InterruptManager.InterruptReleased -= InterruptManager_InterruptReleased;
        }

        /// <summary>
        /// Turns the component into a name array and a thread id, then goes through the overridable
        /// OnInterruptBlocked.
        /// </summary>
        private void InterruptManager_InterruptBlocked(object sender, EventArgs<InterruptibleEventInfo> e)
        {
            InterruptibleEventInfo interruptibleInfo = e.Data;
            IHierarchicalName hierarchicalName = interruptibleInfo.HierarchicalComponent.GetHierarchicalName();

            OnInterruptBlocked(hierarchicalName.ToArray(), interruptibleInfo.ThreadId);
        }

        private void InterruptManager_InterruptReleased(object sender, EventArgs<InterruptibleEventInfo> e)
        {
            InterruptibleEventInfo interruptibleInfo = e.Data;
            IHierarchicalName hierarchicalName = interruptibleInfo.HierarchicalComponent.GetHierarchicalName();

            OnInterruptReleased(hierarchicalName.ToArray(), interruptibleInfo.ThreadId);
        }

        /// <summary>
        /// Copies only the type name, source and description of the TransformException into an
        /// Error. OnError then decides by privilege whether the client sees it.
        /// </summary>
        private void Coordinator_ErrorThrown(object sender, ErrorEventArgs e)
        {
            TransformException te = e.Exception;

            Error error = new Error();
            error.TypeName = te.TypeName;
            error.SourceName = te.SourceName;
            error.Description = te.Description;

            OnError(error);
        }

        #endregion


        public ClientMode ClientMode { get; protected set; }


        /// <summary>
        /// Does nothing without a facade or while the facade reports it is inactive. IsActive is
        /// tested inside the try because it is itself a remote call. A RemotingException disposes
        /// the controller, and that clears Facade so later actions become no-ops. Any other
        /// exception is swallowed, so a failing callback never reaches the thread that raised the
        /// event.
        /// </summary>
        protected void PerformFacadeAction(Action<ControllerFacade> action)
        {
            ControllerFacade facade = Facade;
            if (facade != null)
            {
                try
                {
                    if (facade.IsActive)
                    {
                        action(facade);
                    }
                }
                catch (RemotingException)
                {
                    // Facade has been disconnected, so dispose of the Controller
                    Dispose();
                }
                catch {}
            }
        }


        #region Virtual methods to be overridden by code that evaluates the privileges and passes them to the facade

        /// <summary>
        /// The On* methods are virtual so subclasses can check privileges before calling the base,
        /// which forwards to the facade.
        /// </summary>
        public virtual void OnInterruptBlocked(string[] hierarchicalInterruptibleName, int threadId)
        {
            PerformFacadeAction((f) => f.AnnounceBlockedInterrupt(hierarchicalInterruptibleName, threadId));
        }

        public virtual void OnInterruptReleased(string[] hierarchicalInterruptibleName, int threadId)
        {
            PerformFacadeAction((f) => f.AnnounceReleasedInterrupt(hierarchicalInterruptibleName, threadId));
        }

        /// <summary>
        /// The error is always logged first. With Privileges null, as after Dispose, the method
        /// logs that and stops.
        /// </summary>
        public virtual void OnError(Error error)
        {
            WriteErrorReceivedMessage(error);

            SessionPrivileges sessionPrivileges = this.Privileges;
            if (sessionPrivileges == null)
            {
                WritePrivilegesNotFoundMessage();

                return;
            }

            // Every error consumes one error-iteration request. Grant forwards the error and
            // DenyAndTerminate ends the session with ErrorIterationsExceeded. Any other result
            // drops the error after it has been logged.
            PrivilegeRequestResult results = sessionPrivileges.RequestErrorIterationPrivilege();
            switch (results)
            {
                case PrivilegeRequestResult.Grant:
                {
                    PerformFacadeAction((f) => f.EmitError(error));
                    break;
                }

                case PrivilegeRequestResult.DenyAndTerminate:
                {
                    CloseService(SessionEndReason.ErrorIterationsExceeded);
                    break;
                }
            }
        }

        public virtual void OnEnabledChanged(string[] hierarchicalFeatureName, bool enabled)
        {
            PerformFacadeAction((f) => f.AnnounceEnabledChanged(hierarchicalFeatureName, enabled));
        }

        public virtual void OnBusyChanged(string[] hierarchicalFeatureName, bool busy)
        {
            PerformFacadeAction((f) => f.AnnounceBusyChanged(hierarchicalFeatureName, busy));
        }

        public virtual void OnLoadedChanged(string[] hierarchicalFeatureGroupName, bool loaded)
        {
            PerformFacadeAction((f) => f.AnnounceLoadedChanged(hierarchicalFeatureGroupName, loaded));
        }

        public virtual void OnWrite(string value)
        {
            PerformFacadeAction((f) => f.WriteToOutput(value));
        }

        protected void CloseService(SessionEndReason reason)
        {
            CloseService(reason, null);
        }

        /// <summary>
        /// The optional action and the end-of-session call are wrapped separately, so an ordinary
        /// failure in the action does not stop EndSession. A RemotingException in the action
        /// disposes the controller and nulls Facade, so the second call then does nothing.
        /// </summary>
        protected void CloseService(SessionEndReason reason, Action<ControllerFacade> action)
        {
            if (action != null)
            {
                PerformFacadeAction((f) => action(f));
            }

            PerformFacadeAction(delegate(ControllerFacade f)
            {
                f.SessionEndReason = reason;
                f.EndSession();
            });
        }

        #endregion


        #region Abort

        /// <summary>
        /// Runs the group's abort on a new thread and waits at most the configured timeout. If the
        /// wait expires, a warning is logged and the method returns while the abort thread is still
        /// running. A group that is not IAbortable finishes at once and is logged as aborted.
        /// </summary>
        protected void Abort(IFeatureGroup group)
        {
            if (group != null)
            {
                TimeSpan timeout = GetDefaultAbortWaitTimeout();
                WriteAbortingMessage(group, timeout);

                Thread abortThread = new Thread(AbortAsync);
                abortThread.Start(group);

                if (abortThread.Join(timeout))
                {
                   WriteAbortedMessage(group);
                }
                else
                {
                   WriteAbortTimeoutMessage(group);
                }
            }
        }

        /// <summary>
        /// Reads the ProjectAbortWaitTimeout app setting. A missing or unparseable value gives 5
        /// seconds. For example, "00:00:10" gives 10 seconds and "abc" gives 5.
        /// </summary>
        private TimeSpan GetDefaultAbortWaitTimeout()
        {
            string defaultAbortWaitTimeout = ConfigurationManager.AppSettings["ProjectAbortWaitTimeout"];
            TimeSpan timeout;
            if (!TimeSpan.TryParse(defaultAbortWaitTimeout, out timeout))
            {
                timeout = TimeSpan.FromSeconds(5.0);
            }

            return timeout;
        }


        /// <summary>
        /// Takes object because it is started as a parameterised thread start. The group arrives as
        /// the state argument.
        /// </summary>
        private void AbortAsync(object state)
        {
            IAbortable abortableFeatureGroup = state as IAbortable;
            if (abortableFeatureGroup != null)
            {
                abortableFeatureGroup.Abort();
            }
        }

        #endregion


        #region IDisposable members

        /// <summary>
        /// The lock serialises disposals that can come at the same time, for example from
        /// PerformFacadeAction on an event thread and from a client call.
        /// </summary>
        public void Dispose()
        {
            lock (m_disposeLock)
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Clearing through the property setters disposes the coordinator and detaches the timeout
        /// handler. With Facade null, later facade actions do nothing, and OnError sees null
        /// privileges.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Facade = null;
                Coordinator = null;
                Privileges = null;
                DisposeOfRemoteOutputStringWriter();
            }
        }

        #endregion


        #region Serialization helper methods

        /// <summary>
        /// First decodes with the shared remoting streaming context. On any exception it retries
        /// with the surrogate-aware formatter, and an exception from that second attempt reaches
        /// the caller.
        /// </summary>
        protected T Deserialize<T>(byte[] binaryEncodedData)
        {
			try
            {
                return SerializationUtil.DeserializeFromBytes<T>(binaryEncodedData, s_remotingContext);
            }
            catch
            {
                return SerializationUtil.DeserializeFromBytes<T>(binaryEncodedData, m_formatter);
            }
        }

        #endregion


        #region Logging

        private static void WriteErrorReceivedMessage(Error error)
        {
            // The source name is read in leaf-to-root order to build a readable hierarchical name
            // for the log entry.
            string identifiableSource = new HierarchicalName(error.SourceName, ElementOrder.LeafToRoot).ToString();
            LabHelper.Write(
                string.Format("An error has been received from the ThreadCoordinator.  Source: {0}.  Description: {1}",
                identifiableSource,
                error.Description),
                s_labCategory,
                (int)TransformFrameworkEventIds.OnErrorEvent,
                (int)TransformFrameworkEventCategories.Controller,
                TraceEventType.Error);
        }

        /// <summary>
        /// Reached from OnError when Privileges is null, which happens after Dispose.
        /// </summary>
        private static void WritePrivilegesNotFoundMessage()
        {
            LabHelper.Write(
                "Session privileges could not be obtained, indicating that the Controller has been disposed.",
                s_labCategory,
                (int)TransformFrameworkEventIds.ExceptionEvent,
                (int)TransformFrameworkEventCategories.Controller,
                TraceEventType.Information);
        }

        private static void WriteAbortingMessage(IFeatureGroup group, TimeSpan timeout)
        {
            // The timeout is shown with one decimal, so the default wait appears as 5.0 seconds.
            LabHelper.Write(
                string.Format("Aborting '{0}', waiting a maximum of {1:0.0} seconds for the abort to complete.",
                group.Name,
                timeout.TotalSeconds),
                s_labCategory,
                (int)TransformFrameworkEventIds.ExceptionEvent,
                (int)TransformFrameworkEventCategories.ThreadCoordination,
                TraceEventType.Verbose);
        }

        private static void WriteAbortedMessage(IFeatureGroup group)
        {
            LabHelper.Write(
                string.Format("'{0}' has been aborted.",
                group.Name),
                s_labCategory,
                (int)TransformFrameworkEventIds.ExceptionEvent,
                (int)TransformFrameworkEventCategories.ThreadCoordination,
                TraceEventType.Verbose);
        }

        /// <summary>
        /// Logged at Warning level because the abort thread may still be running after Abort
        /// returns.
        /// </summary>
        private static void WriteAbortTimeoutMessage(IFeatureGroup group)
        {
            LabHelper.Write(
                string.Format("'{0}' did not abort within the configured timespan.",
                group.Name),
                s_labCategory,
                4,
                (int)TransformFrameworkEventCategories.ThreadCoordination,
                TraceEventType.Warning);
        }
        #endregion
    }
}
