/*
 * Runs one client session per instance as a WCF service and passes the client's requests to a
 * Controller that it creates inside a new application domain. It also relays the controller's
 * events back to the client over the session's callback channel. A Start or Load call first asks
 * HostPrivileges for a session, then builds the domain and the controller, hands the controller a
 * remoting reference to this facade, and captures the operation context that later callbacks use.
 * Requests from the client pass through PerformControllerAction, and events go out through
 * Callback; both check IsActive, and Callback clears it when a callback fails. Ending, disposal
 * and remoting lease sponsorship share one lock object and the active, announced and disposed
 * flags. Domains that fail to unload go into a static list that a one-minute timer retries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization;
using System.Security.Policy;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;
using DALLETRA.Extensions;
using DALLETRA.LoggingApplicationBlockHelper;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Privileges;
using DALLETRA.TransformFramework.Server.Services;

namespace DALLETRA.TransformFramework.ServiceTypes
{
    /// <summary>
    /// A class decorated by <see cref="ServiceContractAttribute"/> to expose controller
    /// behaviour as a WCF service.
    /// </summary>
    /// <remarks>
    /// Due to the <see cref="OperationBehaviorAttribute.AutoDispose"/> property being set
    /// to <c>true</c> by default, all <see cref="OperationContractAttribute">service methods</see>
    /// (aka RPC calls) that are initiated by the client will automatically invoke <see
    /// cref="IDisposable.Dispose"/> after they have completed.
    /// </remarks>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, InstanceContextMode = InstanceContextMode.PerSession,
        MaxItemsInObjectGraph = int.MaxValue)]
    public class ControllerFacade
        : MarshalByRefObject,
            IFullProjectStatusService,
            IFullProjectService,
            IBasicProjectService,
            ILimitedProjectService,
            IRemoteFeatureGroupService,
            ILoaderService,
            IPingService,
            IInterruptService,
            IErrorService,
            IStatusService,
            IOutputService,
            ISessionEndService,
            IDisposable
    {
        #region Constructors

        /// <summary>
        /// Runs once per process, before the first facade is used. It starts the retry timer and
        /// hooks assembly resolution for this domain. Because the timer is held in a static field,
        /// it stays referenced and keeps firing for the life of the process.
        /// </summary>
        static ControllerFacade()
        {
            // The first tick comes one minute after the type is initialised, and then one comes
            // every minute. Each tick only does work when FailedToUnloadAppDomainCount is above
            // zero.
            s_domainUnloadingTimer = new Timer(TryUnloadingFailedAppDomains, null,
                TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));

            // The data of add-in features comes back to this domain from the transform domains,
            // which probe the add-in folder; this domain looks for their assemblies there too.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                // Only the simple name of the requested assembly is used. For "Foo.Bar,
                // Version=..." and the default folder, this gives
                // BaseDirectory\AddIns\Foo.Bar.dll. If the configured folder is rooted,
                // Path.Combine drops the base directory and probes that folder instead.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AddInSubFolderName, new AssemblyName(args.Name).Name + ".dll");
                // Returning null when no file exists lets the next resolver run, or lets the load
                // fail as it normally would.
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
        }

        /// <summary>
        /// Each facade gets its own formatter, lock and sequence number here. The domain, the
        /// controller and the operation context are only set up later, by the first Start or Load.
        /// </summary>
        protected ControllerFacade()
        {
            m_formatter = new GenericNormalisingBinaryFormatter();
            // EmitProjectData serialises output objects with this formatter. The formatter uses a
            // Remoting streaming context and a cross-platform surrogate selector.
            m_formatter.Context = new StreamingContext(StreamingContextStates.Remoting);
            m_formatter.SurrogateSelector = new CrossPlatformSurrogateSelector();

            m_isActive = true;
            // Null means callback support has not been looked up yet.
            // ServiceContractSupportsCallback fills this in once and then reuses it.
            m_supportsCallback = null;

            m_lockObj = new object();

            // Interlocked makes the number unique even when sessions start at the same time. For
            // example, the first facade gets 1 and the second gets 2. The index appears in the
            // domain name and in the Dispose log entry.
            Index = Interlocked.Increment(ref s_index);
        }

        #endregion

        #region Initialisation methods

        /// <summary>
        /// Creates a controller of the specified type and assigns it to the <see cref="ControllerFacade.m_controller"/>
        /// instance member.
        /// </summary>
        /// <typeparam name="T">The type of <see cref="Controller"/> to create.</typeparam>
        /// <exception cref="DALLETRA.TransformFramework.Privileges.PrivilegeException">
        /// Thrown when the concurrent session limit on the host has been exceeded.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void InitialiseController<T>()
            where T : Controller
        {
            // The privilege is checked before anything is created, so a refused session leaves no
            // domain behind. A refused session also leaves m_sessionStarted false, so
            // EndHostPrivilegesSession has nothing to release.
            if (!RequestStartSessionPrivilege())
            {
                throw new PrivilegeException("Concurrent session limit exceeded on this host");
            }

            Type controllerType = typeof(T);

            // The domain gets a name such as "TransformDomain 3 (ProjectController)", built from
            // the facade index and the controller type name.
            m_domain = CreateAppDomain(controllerType.Name, Index);
            WriteAppDomainCreatedMessage(m_domain.FriendlyName);
            // The policy hook runs before the controller is created, so any policy a derived class
            // applies is already in force while the controller's assembly loads.
            SetAppDomainPolicy(m_domain);

            // T is created inside the new domain from the assembly that defines it and its full
            // type name, and the result is used through the Controller type.
            m_controller = (Controller)(m_domain.CreateInstanceAndUnwrap(
                    Assembly.GetAssembly(controllerType).FullName,
                    controllerType.FullName));
            
            // Marshalling registers this facade with remoting and returns an ObjRef, which the
            // controller in the other domain uses to reach it. This is also when the lease from
            // InitializeLifetimeService comes into play.
            var objRef = RemotingServices.Marshal(this);

            m_controller.SetFacade(objRef);
        }

        /// <summary>
        /// Set once per instance in the constructor from the shared counter. It is used in the
        /// domain name and in the Dispose log message.
        /// </summary>
        public int Index { get; private set; }

        private bool RequestStartSessionPrivilege()
        {
            // The identity is stored so that EndHostPrivilegesSession later releases the session
            // under the same name, whatever principal is on the disposing thread.
            m_identityName = Thread.CurrentPrincipal.Identity.Name;
            m_sessionStarted = HostPrivileges.RequestStartSession(m_identityName);
            return m_sessionStarted;
        }

        /// <summary>
        /// Empty by default. A derived class can override it to restrict the new domain before the
        /// controller is loaded into it.
        /// </summary>
        protected virtual void SetAppDomainPolicy(AppDomain domain)
        {
        }

        private void SetOperationContext()
        {
            // The context is captured on the service call's thread. GetCallback uses this stored
            // value, so events raised later on other threads can still reach the client's callback
            // channel.
            m_context = OperationContext.Current;
        }

        #endregion
        #region IFullProjectService Members

        /// <summary>
        /// Used to determine whether the host is still alive.
        /// </summary>
        public void Ping()
        {
            // Unlike the control methods, Ping calls the controller directly, so any exception
            // goes back to the caller and does not end the session.
            m_controller.Ping();
        }

        /// <summary>
        /// Called when the client is ready to perform the transformation of the project,
        /// to create a <see cref="ProjectController"/> to perform the transformation, thus
        /// ensuring the <see cref="ControllerFacade"/> will live beyond the end of this invocation.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Start(ClientMode mode, byte[] binaryEncodedProject)
        {
            // PreStart builds a ProjectController, which makes the cast below yield that
            // controller.
            PreStart<ProjectController>();

            (m_controller as ProjectController).Start(mode, binaryEncodedProject);
        }

        public void Start(ClientMode mode, byte[] binaryEncodedProject, string signature)
        {
            // The same setup as the overload above; only the arguments passed on to
            // ProjectController.Start differ.
            PreStart<ProjectController>();

            (m_controller as ProjectController).Start(mode, binaryEncodedProject, signature);
        }

        public void Start(ClientMode mode, byte[] binaryEncodedProject, byte[] inputData)
        {
            PreStart<ProjectController>();

            (m_controller as ProjectController).Start(mode, binaryEncodedProject, inputData);
        }

        public void Start(ClientMode mode, byte[] binaryEncodedProject, byte[] inputData, string signature)
        {
            PreStart<ProjectController>();

            (m_controller as ProjectController).Start(mode, binaryEncodedProject, inputData, signature);
        }

        /// <summary>
        /// The order matters. The controller and domain come first, then the operation context that
        /// GetCallback depends on, then the optional service monitor. The active check comes last,
        /// so a session ended while the domain was being built is reported to the client as a
        /// TransformException. The domain already created stays in m_domain until Dispose unloads
        /// it.
        /// </summary>
        private void PreStart<T>() where T : Controller
        {
            InitialiseController<T>();
            SetOperationContext();

            // The callback channel is cast to IPingService. The result is null when there is no
            // context, the endpoint's contract has no callback contract, or the channel does not
            // implement that interface; in those cases no ServiceMonitor is created.
            var serviceCallback = GetPingCallback();
            if (serviceCallback != null)
            {
                m_serviceMonitor = new ServiceMonitor(serviceCallback);
            }

            if (!IsActive)
            {
                throw new TransformException(
                    String.Format("The session was closed down before the {0} could be started", typeof(T).Name));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void PerformControllerAction(Action<Controller> action)
        {
            // On an inactive facade the action is skipped without any error. The wrappers that
            // return a value then return whatever their local result started as.
            if (IsActive)
            {
                try
                {
                    action.Invoke(m_controller);
                }
                catch
                {
                    // Any exception thrown by the controller is swallowed and ends the session.
                    // The client learns of it through the session-ended callback, which carries
                    // whatever reason was recorded before, or None if nothing was.
                    EndSession();
                }
            }
        }

        /// <summary>
        /// Every read and write takes m_lockObj. Clearing the flag also stops this facade
        /// sponsoring its own remoting lease.
        /// </summary>
        public bool IsActive
        {
            get
            {
                lock (m_lockObj)
                {
                    return m_isActive;
                }
            }
            private set
            {
                lock (m_lockObj)
                {
                    m_isActive = value;
                }

                // Unregistering runs each time the flag is set to false, including repeated clears
                // from EndSession, a failed callback and Dispose.
                if (!value)
                {
                    UnregisterLeaseSponsor();
                }
            }
        }

        public void Pause()
        {
            // Pause and the Step and Resume overloads below all go through
            // PerformControllerAction, so each one is skipped once the session is inactive and
            // ends the session if it throws.
            PerformControllerAction(delegate(Controller c) { c.Pause(); });
        }

        public void Step()
        {
            PerformControllerAction(delegate(Controller c) { c.Step(); });
        }

        public void Step(string[] hierarchicalInterruptibleName)
        {
            // These overloads narrow the step to one named interruptible and, in the next one, to
            // one thread.
            PerformControllerAction(delegate(Controller c) { c.Step(hierarchicalInterruptibleName); });
        }

        public void Step(string[] hierarchicalInterruptibleName, Int32 threadId)
        {
            PerformControllerAction(delegate(Controller c) { c.Step(hierarchicalInterruptibleName, threadId); });
        }

        public void Resume()
        {
            PerformControllerAction(delegate(Controller c) { c.Resume(); });
        }

        public void Resume(string[] hierarchicalInterruptibleName)
        {
            PerformControllerAction(delegate(Controller c) { c.Resume(hierarchicalInterruptibleName); });
        }

        public void Resume(string[] hierarchicalInterruptibleName, Int32 threadId)
        {
            PerformControllerAction(delegate(Controller c) { c.Resume(hierarchicalInterruptibleName, threadId); });
        }

        public void Stop()
        {
            // The reason is recorded before ending the session. The setter keeps only the first
            // reason, so if the project already ended, Stopped is ignored and the earlier reason
            // is announced.
            SessionEndReason = SessionEndReason.Stopped;
            EndSession();
        }


        public void SetInterrupt(string[] hierarchicalInterruptibleName, byte[] binaryEncodedInterruptBehaviour)
        {
            // Setting or clearing an interrupt passes the encoded interrupt behaviour through
            // unchanged. The controller decodes it.
            PerformControllerAction(delegate(Controller c)
                                        {
                                            c.SetInterrupt(hierarchicalInterruptibleName,
                                                           binaryEncodedInterruptBehaviour);
                                        });
        }

        public void ClearInterrupt(string[] hierarchicalInterruptibleName)
        {
            PerformControllerAction(delegate(Controller c)
                                        {
                                            c.ClearInterrupt(hierarchicalInterruptibleName);
                                        });
        }

        public ThreadData GetData(string[] hierarchicalInterruptibleName, int threadId)
        {
            // The result stays null if the facade is inactive or the controller throws; in the
            // second case the session has also been ended.
            ThreadData result = null;
            PerformControllerAction(delegate(Controller c)
                                        {
                                            result = c.GetData(hierarchicalInterruptibleName,
                                                                threadId);
                                        });
            return result;
        }

        public ThreadData[] GetPropertyValues(string[] hierarchicalInterruptibleName, int threadId,
                                              string[] hierarchicalParentPropertyName)
        {
            // Returns null under the same conditions as GetData.
            ThreadData[] result = null;
            PerformControllerAction(delegate(Controller c)
                                        {
                                            result = c.GetPropertyValues(hierarchicalInterruptibleName,
                                                                          threadId,
                                                                          hierarchicalParentPropertyName);
                                        });
            return result;
        }

        public SetDataResult SetData(string[] hierarchicalInterruptibleName, int threadId,
                                     string[] hierarchicalPropertyName, string data)
        {
            // Starts at default(SetDataResult), which is what the client receives when the action
            // is skipped or fails.
            SetDataResult result = default(SetDataResult);
            PerformControllerAction(delegate(Controller c)
                                        {
                                            result = c.SetData(hierarchicalInterruptibleName,
                                                               threadId,
                                                               hierarchicalPropertyName,
                                                               data);
                                        });
            return result;
        }

        /// <summary>
        /// The new domain shares this domain's base directory and evidence, and its private bin
        /// path gets the add-in folder added. Both domain events only write log entries.
        /// </summary>
        private static AppDomain CreateAppDomain(string category, int index)
        {
            AppDomainSetup setup = new AppDomainSetup();

            AppDomain parentDomain = AppDomain.CurrentDomain;
            setup.ApplicationBase = parentDomain.BaseDirectory;

            string privateBinPath = parentDomain.RelativeSearchPath;
            // For example, a relative search path of "bin" with the default setting becomes "bin;
            // AddIns".
            setup.PrivateBinPath = AppendPluginFolderToPrivateBinPath(privateBinPath);

            // Reusing the parent's evidence gives the transform domain the same evidence-based
            // identity as the server domain.
            Evidence evidence = parentDomain.Evidence;

            AppDomain domain = AppDomain.CreateDomain(
                string.Format("TransformDomain {0} ({1})", index, category),
                evidence,
                setup);

            domain.DomainUnload += Domain_DomainUnload;
            domain.UnhandledException += Domain_UnhandledException;

            return domain;
        }

        private static void Domain_DomainUnload(object sender, EventArgs e)
        {
            WriteAppDomainUnloadingMessage((AppDomain)sender);
        }

        private static void Domain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            WriteAppDomainUnhandledExceptionMessage((AppDomain)sender, e);
        }

        /// <summary>
        /// s_failedToUnloadDomains is used both as the queue and as the lock that guards it.
        /// s_index feeds the instance Index through Interlocked.Increment.
        /// </summary>
        private static readonly string s_labCategory = "ControllerFacade";
        private static int s_index;
        private static Timer s_domainUnloadingTimer;
        private static List<AppDomain> s_failedToUnloadDomains = new List<AppDomain>();
        private static readonly string s_defaultAddInSubFolderName = @"AddIns";

        /// <summary>
        /// Configures the server to search the AddIns folder when resolving references in the options/project.
        /// </summary>
        public static string AddInSubFolderName
        {
            get
            {
                // The setting is read on every access. If the key is missing the default "AddIns"
                // is used. Surrounding whitespace is trimmed, so a blank value gives an empty name
                // and turns the add-in path off.
                return (ConfigurationManager.AppSettings["AddInSubFolderName"] ?? s_defaultAddInSubFolderName).Trim();
            }
        }

        /// <summary>
        /// There are three outcomes: an empty name leaves the path unchanged, a relative name is
        /// appended, and a rooted name is logged and ignored.
        /// </summary>
        private static string AppendPluginFolderToPrivateBinPath(string privateBinPath)
        {
            var addInSubFolderName = AddInSubFolderName;

            if (addInSubFolderName.Length > 0)
            {
                if (!Path.IsPathRooted(addInSubFolderName))
                {
                    // With no existing relative search path no separator is added, so the result
                    // is just the folder name, for example "AddIns".
                    if (privateBinPath != null)
                    {
                        privateBinPath += "; ";
                    }

                    privateBinPath += addInSubFolderName;
                }
                else
                {
                    // Only the private bin path ignores a rooted name. The static AssemblyResolve
                    // handler still combines it with the base directory.
                    WriteAddInsPathNotRelativeMessage();
                }
            }

            return privateBinPath;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// A signal carries no data. It goes through the same emit rule in GetBasicCallback as
        /// project data.
        /// </summary>
        public void EmitProjectSignal()
        {
            Callback(GetBasicCallback(), CallbackAction.EmitProjectSignal);
        }

        /// <summary>
        /// Serialises the supplied data to a byte array and
        /// sends the data back to the client.
        /// </summary>
        /// <param name="outputData">The output data.</param>
        public void EmitProjectData<T>(T outputData)
        {
            // The output is serialised in this domain with the session's formatter, so the client
            // only ever receives a byte array.
            byte[] binaryEncodedOutputData = SerializationUtil.SerializeToBytes(outputData, m_formatter);

            Callback(GetBasicCallback(), CallbackAction.EmitProjectData, binaryEncodedOutputData);
        }

        /// <summary>
        /// The reason can be set only once: the first value other than None wins. Writes are
        /// locked, but reads are not.
        /// </summary>
        public SessionEndReason SessionEndReason
        {
            get { return m_sessionEndReason; }
            set
            {
                lock (m_lockObj)
                {
                    // For example, if Unload records ProjectEnded and a later Stop tries Stopped,
                    // the value stays ProjectEnded.
                    if (m_sessionEndReason == SessionEndReason.None)
                    {
                        m_sessionEndReason = value;
                    }
                }
            }
        }

        /// <summary>
        /// Ends the session.
        /// </summary>
        /// <remarks>
        /// This process involves ending the session, since <see cref="IsActive"/> affects
        /// whether or not the callbacks are attempted.
        /// </remarks>
        public void EndSession()
        {
            // The facade is marked inactive first, so every gated callback and controller action
            // stops. The announcement below bypasses that gate.
            IsActive = false;

            bool sessionEndAnnounced = false;
            // The lock makes sure only one caller announces the end, even when Stop, Unload and a
            // failing controller action all reach this method.
            lock (m_lockObj)
            {
                if (!m_sessionEndAnnounced)
                {
                    sessionEndAnnounced = m_sessionEndAnnounced = true;
                }
            }

            if (sessionEndAnnounced)
            {
                // Passing false skips the IsActive check that the first line of this method has
                // just turned off.
                Callback(false, GetSessionEndServiceCallback(), CallbackAction.AnnounceSessionEnded,
                         SessionEndReason);
            }
        }

        public void EmitError(Error error)
        {
            // Like the other relays below, it is dropped without a message once the facade is
            // inactive.
            Callback(GetErrorCallback(), CallbackAction.EmitError, error);
        }

        public void AnnounceBlockedInterrupt(string[] hierarchicalName, int threadId)
        {
            // The blocked and released relays pass the interruptible's hierarchical name and
            // thread id in that order, which is the order Callback reads them back.
            Callback(GetInterruptCallback(), CallbackAction.AnnounceBlockedInterrupt,
                     hierarchicalName, threadId);
        }

        public void AnnounceReleasedInterrupt(string[] hierarchicalName, int threadId)
        {
            Callback(GetInterruptCallback(), CallbackAction.AnnounceReleasedInterrupt,
                     hierarchicalName, threadId);
        }

        public void AnnounceEnabledChanged(string[] hierarchicalName, bool enabled)
        {
            // The enabled, busy and loaded relays all use the status callback, with the name
            // followed by the new flag value.
            Callback(GetStatusCallback(), CallbackAction.AnnounceEnabledChanged,
                     hierarchicalName, enabled);
        }

        public void AnnounceBusyChanged(string[] hierarchicalName, bool busy)
        {
            Callback(GetStatusCallback(), CallbackAction.AnnounceBusyChanged,
                     hierarchicalName, busy);
        }
        public void AnnounceLoadedChanged(string[] hierarchicalName, bool loaded)
        {
            Callback(GetStatusCallback(), CallbackAction.AnnounceLoadedChanged,
                     hierarchicalName, loaded);
        }

        public void WriteToOutput(string value)
        {
            Callback(GetOutputCallback(), CallbackAction.WriteToOutput, value);
        }

        public void EmitSocketSignal(string socketName)
        {
            // Socket relays use the remote feature group callback. The data overload adds the
            // payload after the socket name.
            Callback(GetRemoteFeatureGroupCallback(), CallbackAction.EmitSocketSignal, socketName);
        }

        public void EmitSocketData(string socketName, byte[] data)
        {
            Callback(GetRemoteFeatureGroupCallback(), CallbackAction.EmitSocketData, socketName, data);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Callback(object callback, CallbackAction action, params object[] callbackData)
        {
            // The gated overload, used for everything except the session-end announcement.
            Callback(true, callback, action, callbackData);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void Callback(bool checkIsActive, object callback, CallbackAction action, params object[] callbackData)
        {
            // When the gate applies and the facade is inactive, the event is dropped before any
            // cast or call.
            if (checkIsActive && !IsActive)
            {
                return;
            }

            try
            {
                switch (action)
                {
                    case CallbackAction.EmitProjectSignal:
                        {
                            // This overload applies the emit rule as well as the type check. A
                            // null result means the event is not sent.
                            var typedCallback = GetBasicCallback(callback);
                            if (typedCallback != null)
                            {
                                typedCallback.OnSignalReceived();
                            }
                            break;
                        }

                    case CallbackAction.EmitProjectData:
                        {
                            var typedCallback = GetBasicCallback(callback);
                            if (typedCallback != null)
                            {
                                var data = callbackData[0] as byte[];

                                typedCallback.OnDataReceived(data);
                            }
                            break;
                        }

                    case CallbackAction.AnnounceSessionEnded:
                        {
                            ISessionEndServiceCallback typedCallback = callback as ISessionEndServiceCallback;
                            if (typedCallback != null)
                            {
                                // The payload is unboxed with a cast, so an argument of the wrong
                                // type throws and goes to the catch below.
                                SessionEndReason reason = (SessionEndReason)callbackData[0];
                                typedCallback.OnSessionEnded(reason);
                            }
                            break;
                        }

                    case CallbackAction.EmitError:
                        {
                            IErrorServiceCallback typedCallback = callback as IErrorServiceCallback;
                            if (typedCallback != null)
                            {
                                Error error = (Error)callbackData[0];
                                typedCallback.OnError(error);
                            }

                            break;
                        }

                    case CallbackAction.AnnounceBlockedInterrupt:
                        {
                            IInterruptServiceCallback typedCallback = callback as IInterruptServiceCallback;
                            if (typedCallback != null)
                            {
                                // The name uses a soft cast and becomes null on a mismatch, while
                                // the thread id uses a hard cast that throws.
                                string[] hierarchicalName = callbackData[0] as string[];
                                int threadId = (int)callbackData[1];

                                typedCallback.OnInterruptBlocked(hierarchicalName, threadId);
                            }

                            break;
                        }

                    case CallbackAction.AnnounceReleasedInterrupt:
                        {
                            IInterruptServiceCallback typedCallback = callback as IInterruptServiceCallback;
                            if (typedCallback != null)
                            {
                                string[] hierarchicalName = callbackData[0] as string[];
                                int threadId = (int)callbackData[1];

                                typedCallback.OnInterruptReleased(hierarchicalName, threadId);
                            }

                            break;
                        }

                    case CallbackAction.AnnounceEnabledChanged:
                        {
                            IStatusServiceCallback typedCallback = callback as IStatusServiceCallback;
                            if (typedCallback != null)
                            {
                                string[] hierarchicalName = callbackData[0] as string[];
                                bool enabled = (bool)callbackData[1];

                                typedCallback.OnEnabledChanged(hierarchicalName, enabled);
                            }
                            break;
                        }

                    case CallbackAction.AnnounceBusyChanged:
                        {
                            IStatusServiceCallback typedCallback = callback as IStatusServiceCallback;
                            if (typedCallback != null)
                            {
                                string[] hierarchicalName = callbackData[0] as string[];
                                bool busy = (bool)callbackData[1];

                                typedCallback.OnBusyChanged(hierarchicalName, busy);
                            }
                            break;
                        }

                    case CallbackAction.AnnounceLoadedChanged:
                        {
                            IStatusServiceCallback typedCallback = callback as IStatusServiceCallback;
                            if (typedCallback != null)
                            {
                                string[] hierarchicalName = callbackData[0] as string[];
                                bool loaded = (bool)callbackData[1];

                                typedCallback.OnLoadedChanged(hierarchicalName, loaded);
                            }
                            break;
                        }

                    case CallbackAction.WriteToOutput:
                        {
                            IOutputServiceCallback typedCallback = callback as IOutputServiceCallback;
                            if (typedCallback != null)
                            {
                                // A non-string payload reaches the client as null.
                                typedCallback.OnWrite(callbackData[0] as string);
                            }

                            break;
                        }

                    case CallbackAction.EmitSocketSignal:
                        {
                            IRemoteFeatureGroupServiceCallback typedCallback = callback as IRemoteFeatureGroupServiceCallback;
                            if (typedCallback != null)
                            {
                                var socketName = callbackData[0] as string;

                                typedCallback.OnReceive(socketName);
                            }
                            break;
                        }

                    case CallbackAction.EmitSocketData:
                        {
                            IRemoteFeatureGroupServiceCallback typedCallback = callback as IRemoteFeatureGroupServiceCallback;
                            if (typedCallback != null)
                            {
                                var socketName = callbackData[0] as string;
                                var data = callbackData[1] as byte[];

                                typedCallback.OnReceive(socketName, data);
                            }
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // A failed callback deactivates the facade and releases the lease sponsor, but it
                // does not announce the session end.
                IsActive = false;
                // The log entry records the action and every argument passed to it.
                WriteExceptionDuringCallbackMessage(ex, action, callbackData);
            }
        }

        /// <summary>
        /// Will return the callback or <c>null</c> depending on whether the project has
        /// finished loading or not. This prevents a client from possibly missing the
        /// transformation completion event due to it starting a new transformation too
        /// quickly.
        /// </summary>
        private IBasicProjectServiceCallback GetBasicCallback(object callback)
        {
            // In a session set up by Load, m_projectIsLoaded is true, so every emit is delivered.
            // Otherwise only the first emit is delivered. For example, after Start the first
            // signal sets m_projectEmitPerformed and goes through, and a second signal returns
            // null and is dropped.
            IBasicProjectServiceCallback typedCallback = null;

            // The unlocked check uses the volatile flag to skip the lock once the emit is used up.
            // The second check inside the lock makes sure only one thread claims it.
            if (m_projectIsLoaded || !m_projectEmitPerformed)
            {
                lock (m_lockObj)
                {
                    if (m_projectIsLoaded || !m_projectEmitPerformed)
                    {
                        m_projectEmitPerformed = true;
                        typedCallback = callback as IBasicProjectServiceCallback;
                    }
                }
            }

            return typedCallback;
        }

        private IPingService GetPingCallback()
        {
            return GetCallback<IPingService>();
        }

        private IBasicProjectServiceCallback GetBasicCallback()
        {
            return GetCallback<IBasicProjectServiceCallback>();
        }

        private IRemoteFeatureGroupServiceCallback GetRemoteFeatureGroupCallback()
        {
            return GetCallback<IRemoteFeatureGroupServiceCallback>();
        }

        private IStatusServiceCallback GetStatusCallback()
        {
            return GetCallback<IStatusServiceCallback>();
        }

        private IInterruptServiceCallback GetInterruptCallback()
        {
            return GetCallback<IInterruptServiceCallback>();
        }

        private IErrorServiceCallback GetErrorCallback()
        {
            return GetCallback<IErrorServiceCallback>();
        }

        private IOutputServiceCallback GetOutputCallback()
        {
            return GetCallback<IOutputServiceCallback>();
        }

        private ISessionEndServiceCallback GetSessionEndServiceCallback()
        {
            return GetCallback<ISessionEndServiceCallback>();
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private T GetCallback<T>() where T : class
        {
            // Before PreStart there is no context, so every callback getter returns null. The
            // channel is fetched as object and then cast, because one channel may implement
            // several callback interfaces.
            if (m_context != null && ServiceContractSupportsCallback())
            {
                object result = m_context.GetCallbackChannel<object>();
                return result as T;
            }

            return default(T);
        }

        /// <summary>
        /// Looks for the service endpoint whose URI matches the dispatcher's endpoint and checks
        /// whether its contract declares a callback contract. The answer is cached in
        /// m_supportsCallback.
        /// </summary>
        private bool ServiceContractSupportsCallback()
        {
            if (m_supportsCallback == null)
            {
                EndpointAddress address = m_context.EndpointDispatcher.EndpointAddress;

                // The field is set to false before the search, so if no endpoint matches, the
                // cached answer is false.
                m_supportsCallback = false;
                foreach (ServiceEndpoint endpoint in m_context.Host.Description.Endpoints)
                {
                    if (endpoint.Address.Uri.Equals(address.Uri))
                    {
                        m_supportsCallback = (endpoint.Contract.CallbackContractType != null);
                        break;
                    }
                }
            }

            return m_supportsCallback.Value;
        }

        /// <summary>
        /// Every call marks the facade inactive and writes a log entry. Only the first call, chosen
        /// under the lock, goes on to tear down.
        /// </summary>
        void IDisposable.Dispose()
        {
            IsActive = false;
            WriteDisposeCalledMessage(Index);

            bool disposing = false;
            lock (m_lockObj)
            {
                if (!m_disposed)
                {
                    disposing = m_disposed = true;
                }
            }

            if (disposing)
            {
                KillControllerFacade();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void KillControllerFacade()
        {
            try
            {
                if (m_serviceMonitor != null)
                {
                    m_serviceMonitor.Dispose();
                }

                EndHostPrivilegesSession();
                DisposeOfController();
            }
            finally
            {
                UnloadAppDomain(m_domain);
                m_domain = null;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void EndHostPrivilegesSession()
        {
            // The flag stops the privilege from being released twice. It also skips the release
            // for a session that was refused or never requested.
            if (m_sessionStarted)
            {
                HostPrivileges.EndSession(m_identityName);
                m_sessionStarted = false;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void DisposeOfController()
        {
            // Exceptions from the controller's Dispose are swallowed, so the privilege release
            // already done stands and the domain unload in the finally block still follows.
            IDisposable controller = m_controller;
            if (controller != null)
            {
                try
                {
                    controller.Dispose();
                }
                catch
                {
                }
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// The domain is set by InitialiseController and cleared after it is unloaded.
        /// </summary>
        private AppDomain m_domain;
        private Controller m_controller;
        /// <summary>
        /// Captured by SetOperationContext and used by GetCallback and
        /// ServiceContractSupportsCallback.
        /// </summary>
        private OperationContext m_context;
        private string m_identityName;
        private bool m_sessionStarted;
        private GenericNormalisingBinaryFormatter m_formatter;
        private ServiceMonitor m_serviceMonitor;
        private bool m_isActive;

        private SessionEndReason m_sessionEndReason;
        private bool m_sessionEndAnnounced;
        /// <summary>
        /// Volatile because GetBasicCallback reads it outside the lock before taking the lock to
        /// claim the single emit.
        /// </summary>
        private volatile bool m_projectEmitPerformed;

        private bool? m_supportsCallback;
        private bool m_disposed;
        /// <summary>
        /// Guards m_isActive, writes to m_sessionEndReason, m_sessionEndAnnounced, the claiming of
        /// m_projectEmitPerformed, and m_disposed.
        /// </summary>
        private object m_lockObj;

        /// <summary>
        /// Created and registered in InitializeLifetimeService, and unregistered whenever IsActive
        /// is set to false.
        /// </summary>
        private ISponsor m_sponsor;
        /// <summary>
        /// Set by the Load overloads that build a ProjectController, and never reset. It selects
        /// the delivery rule in GetBasicCallback.
        /// </summary>
        private bool m_projectIsLoaded;

        #endregion

        #region Lifetime-related Types, Members and Methods

        /// <summary>
        /// Picks the branch in Callback. The params payload has to match that branch's order, for
        /// example a name and then a thread id for the interrupt actions.
        /// </summary>
        protected enum CallbackAction
        {
            EmitProjectSignal,
            EmitProjectData,
            AnnounceSessionEnded,
            EmitError,
            AnnounceEnabledChanged,
            AnnounceBusyChanged,
            AnnounceLoadedChanged,
            WriteToOutput,
            AnnounceBlockedInterrupt,
            AnnounceReleasedInterrupt,
            EmitSocketSignal,
            EmitSocketData
        }

        /// <summary>
        /// A MarshalByRefObject so that the remoting lease manager can call it across the boundary.
        /// </summary>
        private class FacadeSponsor : MarshalByRefObject, ISponsor
        {
            public FacadeSponsor()
            {
            }

            public TimeSpan Renewal(ILease lease)
            {
                // Every time the lease asks, the sponsor grants one more minute, so the facade
                // lives for as long as the sponsor stays registered.
                return TimeSpan.FromMinutes(1);
            }
        }

        private void UnregisterLeaseSponsor()
        {
            // Gets this facade's own lease. The null check covers the case where no lease is
            // returned.
            ILease lease = (ILease)GetLifetimeService();

            if (lease != null)
            {
                lease.Unregister(m_sponsor);
            }
        }

        /// <summary>
        /// Returns true only when the unload succeeds. A null domain returns false and is not
        /// queued. A failed unload is logged and queued for the timer to retry.
        /// </summary>
        private static bool UnloadAppDomain(AppDomain domain)
        {
            if (domain != null)
            {
                string domainName = domain.FriendlyName;

                try
                {
                    WriteAppDomainAttemptUnloadMessage(domainName);
                    AppDomain.Unload(domain);
                    WriteAppDomainUnloadSuccessMessage(domainName);
                    return true;
                }
                catch (Exception ex)
                {
                    WriteAppDomainUnloadFailureMessage(domainName, ex);
                    AddFailedToUnloadAppDomain(domain);
                }
            }

            return false;
        }

        private static void AddFailedToUnloadAppDomain(AppDomain domain)
        {
            // The list itself is the lock, shared with the count property and the retry pass.
            lock (s_failedToUnloadDomains)
            {
                s_failedToUnloadDomains.Add(domain);
            }

            OnAppDomainFailedToUnload(EventArgs.Empty);
        }

        /// <summary>
        /// Raises the <see cref="AppDomainFailedToUnload"/> event.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        private static void OnAppDomainFailedToUnload(EventArgs e)
        {
            // Copying the delegate to a local means a handler that unsubscribes between the check
            // and the call cannot cause a null invocation.
            EventHandler eventHandler = AppDomainFailedToUnload;

            if (eventHandler != null)
            {
                // Since the event is static, the sender is the ControllerFacade type, not an
                // instance.
                eventHandler(typeof(ControllerFacade), e);
            }
        }

        public static int FailedToUnloadAppDomainCount
        {
            get
            {
                lock (s_failedToUnloadDomains)
                {
                    return s_failedToUnloadDomains.Count;
                }
            }
        }

        private static void TryUnloadingFailedAppDomains(object state)
        {
            // Called by the timer on a thread-pool thread. It does nothing while the queue is
            // empty.
            if (FailedToUnloadAppDomainCount > 0)
            {
                WriteAttemptingToUnloadFailedAppDomainsMessage();
                UnloadFailedAppDomains();
            }
        }

        /// <summary>
        /// Each queued domain is removed before it is retried, and a failure puts it back through
        /// AddFailedToUnloadAppDomain. For example, if three domains are queued and one fails
        /// again, the method returns false and one domain stays queued.
        /// </summary>
        public static bool UnloadFailedAppDomains()
        {
            bool success = true;

            AppDomain[] domainsToUnload;

            lock (s_failedToUnloadDomains)
            {
                // Taking a snapshot lets the slow unloads run outside the lock, and new failures
                // added meanwhile do not disturb the loop.
                domainsToUnload = s_failedToUnloadDomains.ToArray();
            }

            foreach (AppDomain domainToUnload in domainsToUnload)
            {
                lock (s_failedToUnloadDomains)
                {
                    s_failedToUnloadDomains.Remove(domainToUnload);
                }

                // The non-short-circuit &= still attempts every domain after the first failure.
                success &= UnloadAppDomain(domainToUnload);
            }

            return success;
        }

        /// <summary>
        /// Raised after each domain is added to the retry queue.
        /// </summary>
        public static event EventHandler AppDomainFailedToUnload;

        /// <summary>
        /// Lease times can only be changed while the lease is in its Initial state. The sponsor is
        /// registered on every call.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            ILease lease = (ILease)base.InitializeLifetimeService();

            if (lease.CurrentState == LeaseState.Initial)
            {
                // The lease starts at 10 seconds, a sponsor gets 10 seconds to answer, and
                // incoming calls add no time because the renew-on-call time is zero. That leaves
                // FacadeSponsor as the only thing keeping the facade alive.
                lease.InitialLeaseTime = TimeSpan.FromSeconds(m_leaseInitialLeaseTime);
                lease.SponsorshipTimeout = TimeSpan.FromSeconds(m_leaseSponsorshipTimeout);
                lease.RenewOnCallTime = TimeSpan.FromSeconds(m_leaseRenewOnCallTime);
            }

            m_sponsor = new FacadeSponsor();

            lease.Register(m_sponsor);

            return lease;
        }

        /// <summary>
        /// All three values are in seconds and are converted with TimeSpan.FromSeconds.
        /// </summary>
        const double m_leaseInitialLeaseTime = 10;
        const double m_leaseSponsorshipTimeout = 10;
        const double m_leaseRenewOnCallTime = 0;

        #endregion

        #region IPrivateProjectService

        /// <summary>
        /// Prepares the servefacade for a model to be loaded (so that a subsequent call
        /// to load the components of a feature can be made)
        /// </summary>
        /// <param name="mode">indicates whether the project should be loaded for simulation or translation</param>
        /// <param name="binaryEncodedFeature">the binary encoded project to be loaded</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Load(ClientMode mode, byte[] binaryEncodedFeature)
        {
            // The contract behind the current call decides the controller type. A remote feature
            // group load leaves m_projectIsLoaded false, so GetBasicCallback delivers only its
            // first emit.
            if (IsRemoteFeatureGroupServiceCall())
            {
                PreStart<RemoteFeatureGroupController>();
            }
            else
            {
                // The flag is set before the controller exists, so every emit the project
                // controller makes during loading is delivered.
                m_projectIsLoaded = true;
                PreStart<ProjectController>();
            }


            // Load is called through the base Controller, so it serves both controller types.
            m_controller.Load(mode, binaryEncodedFeature);
        }

        private bool IsRemoteFeatureGroupServiceCall()
        {
            // Compares the dispatcher's contract name with the simple interface name. It reads
            // OperationContext.Current, so it only works on a service call's thread.
            return (OperationContext.Current.EndpointDispatcher.ContractName
                == typeof(IRemoteFeatureGroupService).Name);
        }

        /// <summary>
        /// Records why the session ends and ends the session.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void Unload()
        {
            // The first reason recorded sticks. For a project, a run in progress gives Stopped and
            // a finished one gives ProjectEnded.
            if (IsRemoteFeatureGroupServiceCall())
            {
                SessionEndReason = SessionEndReason.RemoteGroupUnloaded;
            }
            else
            {
                SessionEndReason = (m_controller as ProjectController).ProjectIsRunning ?
                    SessionEndReason.Stopped : SessionEndReason.ProjectEnded;
            }

            EndSession();
        }

        public void Load(ClientMode mode, byte[] binaryEncodedProject, string signature)
        {
            // The signed overload always builds a ProjectController and always delivers every
            // emit.
            m_projectIsLoaded = true;
            PreStart<ProjectController>();

            (m_controller as ProjectController).Load(mode, binaryEncodedProject, signature);
        }

        /// <summary>
        /// This method is supposed to start the execution of the project on the host.
        /// </summary>
        public void Invoke()
        {
            (m_controller as ProjectController).Invoke();
        }

        /// <summary>
        /// This method is supposed to start the execution of the project on the host.
        /// 
        /// </summary>
        public void Invoke(byte[] data)
        {
            (m_controller as ProjectController).Invoke(data);
        }

        /// <summary>
        /// Signals the named socket.
        /// </summary>
        /// <param name="socketName">Name of the socket to send to.</param>
        public void Send(string socketName)
        {
            // The cast throws if the session's controller is not a RemoteFeatureGroupController.
            // PerformControllerAction then swallows the exception and ends the session.
            PerformControllerAction(delegate(Controller c)
                {
                    RemoteFeatureGroupController controller = (RemoteFeatureGroupController)c;
                    controller.Send(socketName);
                });
        }

        /// <summary>
        /// Signals the named socket, passing the specified data.
        /// </summary>
        /// <param name="socketName">Name of the socket to send to.</param>
        /// <param name="data">The data to send to that socket.</param>
        public void Send(string socketName, byte[] data)
        {
            // Same cast and failure behaviour as the overload above, with the data passed through
            // unchanged.
            PerformControllerAction(delegate(Controller c)
                {
                    RemoteFeatureGroupController controller = (RemoteFeatureGroupController)c;
                    controller.Send(socketName, data);
                });
        }

        #endregion

        #region LabHelper messages

        /// <summary>
        /// All of these helpers write to LabHelper under the s_labCategory category, each with its
        /// own fixed numeric arguments and trace level.
        /// </summary>
        private static void WriteAppDomainCreatedMessage(string domainName)
        {
            LabHelper.Write(string.Format("AppDomain '{0}' created.", domainName),
                s_labCategory, 5, 1, TraceEventType.Information);
        }

        private static void WriteAppDomainAttemptUnloadMessage(string domainName)
        {
            LabHelper.Write(string.Format("Attempting to unload AppDomain '{0}'.", domainName),
                s_labCategory, 5, 1, TraceEventType.Information);
        }

        private static void WriteAppDomainUnloadSuccessMessage(string domainName)
        {
            LabHelper.Write(string.Format("AppDomain '{0}' unloaded successfully.", domainName),
                s_labCategory, 5, 2, TraceEventType.Information);
        }

        private static void WriteAppDomainUnloadFailureMessage(string domainName, Exception ex)
        {
            // The failure message contains the composite message of the exception thrown by
            // AppDomain.Unload.
            LabHelper.Write(string.Format("Failed to unload AppDomain '{0}'.  The following exception was thrown:{1}{2}",
                domainName, Environment.NewLine, ex.GetCompositeExceptionMessage()),
                s_labCategory, 1, 2, TraceEventType.Warning);
        }

        private static void WriteDisposeCalledMessage(int facadeIndex)
        {
            LabHelper.Write(string.Format("Dispose() called on ControllerFacade index {0}.",
                facadeIndex),
                s_labCategory, 5, 3, TraceEventType.Verbose);
        }

        private static void WriteAppDomainUnloadingMessage(AppDomain domain)
        {
            LabHelper.Write(string.Format("AppDomain '{0}' is about to be unloaded.", domain.FriendlyName),
                s_labCategory, 1, 4, TraceEventType.Information);
        }

        private static void WriteAppDomainUnhandledExceptionMessage(AppDomain domain, UnhandledExceptionEventArgs e)
        {
            // The exception object is formatted as it is, because the event's argument is not
            // typed as an Exception.
            LabHelper.Write(string.Format("Unhandled exception in AppDomain '{0}', exception is: '{1}'",
                domain.FriendlyName, e.ExceptionObject),
                s_labCategory, 1, 5, TraceEventType.Error);
        }

        /// <summary>
        /// For a payload of "a" and 3 the suffix is " with data ['a', '3']": each item is appended
        /// as "'x', " and the last two characters are removed before the bracket. A null or empty
        /// payload gives a null suffix, which string.Format writes as nothing.
        /// </summary>
        private static void WriteExceptionDuringCallbackMessage(Exception ex, CallbackAction action, object[] callbackData)
        {
            string callbackDataMessage;
            if (callbackData == null || callbackData.Length == 0)
            {
                callbackDataMessage = null;
            }
            else
            {
                StringBuilder callbackDataBuilder = new StringBuilder(" with data [");
                int dataCount = callbackData.Length;

                for (int i = 0; i < dataCount; i++)
                {
                    callbackDataBuilder.AppendFormat("'{0}', ", callbackData[i]);
                }

                // Remove the trailing separator.
                callbackDataBuilder.Remove(callbackDataBuilder.Length - 2, 2);
                callbackDataBuilder.Append("]");

                callbackDataMessage = callbackDataBuilder.ToString();
            }

            LabHelper.Write(
                string.Format("Exception thrown while performing the client callback action '{0}'{1}:{2}{3}",
                    action,
                    callbackDataMessage,
                    Environment.NewLine,
                    ex.GetCompositeExceptionMessage()),
                s_labCategory, 1, 7, TraceEventType.Error);
        }

        private static void WriteAttemptingToUnloadFailedAppDomainsMessage()
        {
            LabHelper.Write("Attempting to unload AppDomains that were previously unable to be unloaded",
                s_labCategory, 1, 8, TraceEventType.Information);
        }

        private static void WriteAddInsPathNotRelativeMessage()
        {
            // Written when the configured add-in folder is rooted, in which case it is left out of
            // the private bin path.
            LabHelper.Write("The add-in path specified in configuration is not relative to the server's application path and will be ignored.",
                s_labCategory, 1, 9, TraceEventType.Warning);
        }
        #endregion
    }
}
