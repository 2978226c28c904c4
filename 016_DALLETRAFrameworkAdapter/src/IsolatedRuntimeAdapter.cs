/*
 * Runs transform projects through a separate host process reached over WCF, with each instance
 * owning one ServiceHostProcessManager that is also recorded in a static table keyed by a
 * process-wide id. Open asks the manager to open the connection. When the manager reports the
 * process available, a thread-pool loop repeatedly executes a trivial probe project until a call
 * succeeds. That success sets ServiceAvailable and raises ServiceAvailabilityChanged. Synchronous
 * Execute calls build a throwaway adapter per call. Begin and Load calls instead register adapters
 * in an AdapterCache and return an integer id, which later End, Invoke, Terminate and Unload calls
 * use to find the same adapter. Dispose detaches the availability handler, disposes the manager
 * and removes the static entry, after which manager-based members throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

using DALLETRA.Common;
using DALLETRA.Common.Wcf;
using DALLETRA.LicenceFacilitator;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.Events;

namespace DALLETRA.FrameworkAdapter
{
    /// <summary>
    /// The class is registered for COM under a fixed class id and a ProgId, so native or script
    /// clients can create it by name. Because it exposes no class interface, COM callers use
    /// IIsolatedRuntimeAdapter, whose explicit members at the end of the class forward to the
    /// overloads here.
    /// </summary>
    [ComVisible(true)]
    [ProgId("DALLETRA.IsolatedRuntimeAdapter")]
    [ClassInterface(ClassInterfaceType.None)]  // Only interfaces are exposed.
    [Guid("C3420856-4D78-4B56-BC67-A9840FD85963")]
    public class IsolatedRuntimeAdapter : RuntimeCore, IIsolatedRuntimeAdapter, IDisposable
    {
        #region Fields
        /// <summary>
        /// The next ID to assign to a newly-created IsolatedRuntimeAdapter.
        /// </summary>
        private static int s_nextId = 0;

        /// <summary>
        /// A dictionary used to map an integer (a unique ID assigned to an IsolatedRuntimeAdapter on its construction) to a ServiceHostProcessManager.
        /// </summary>
        private static Dictionary<int, ServiceHostProcessManager> s_indexedProcesses = new Dictionary<int, ServiceHostProcessManager>();

        /// <summary>
        /// Whether the local "service availability" monitoring thread should be active.
        /// </summary>
        private bool m_monitorServiceAvailability;

        /// <summary>
        /// The ID assigned to this IsolatedRuntimeAdapter (assigned on construction).
        /// </summary>
        private int m_id;

        /// <summary>
        /// This IsolatedRuntimeAdapter instance's ServiceHostProcessManager.  Is null once disposal has been invoked.
        /// </summary>
        private ServiceHostProcessManager m_manager;

        /// <summary>
        /// The handler attached to the manager's ProcessAvailabilityChanged event; it holds this instance only weakly.
        /// </summary>
        private EventHandler<EventArgs<bool>> m_availabilityHandler;

        /// <summary>
        /// Whether the "local service" (i.e. an internal Basic Project Service; representing the status of the remote service hosting it)
        /// is known to be available.
        /// </summary>
        private bool m_serviceAvailable;

        /// <summary>
        /// Holds the adapters started by Begin and Load calls, keyed by the integer id handed back
        /// to callers. An entry lives from registration until EndExecute, Unload, a failed start,
        /// or DiscardContainedAdapters when the host process becomes unavailable. Adapters used by
        /// synchronous Execute and by the probe loop never enter it.
        /// </summary>
        private AdapterCache m_cache = new AdapterCache();
        #endregion

        #region Constructors
        /// <summary>
        /// COM activation needs a public parameterless constructor; this one passes a null host
        /// path override to the manager.
        /// </summary>
        public IsolatedRuntimeAdapter() : this(null) { }
        /// <summary>
        /// Takes the next process-wide id, creates and records this instance's manager under it,
        /// then subscribes to the manager's availability changes. The manager must exist before the
        /// handler can be attached. The handler is kept in a field so Dispose can detach the same
        /// delegate instance.
        /// </summary>
        internal IsolatedRuntimeAdapter(string hostAppPathOverride)
        {
            m_id = GetNextAdapterId();
            m_manager = Register(m_id, hostAppPathOverride);
            // The manager stays referenced from the static s_indexedProcesses table. A handler
            // that captured this directly would therefore keep the adapter reachable for as long
            // as that entry exists, and the finalizer that removes the entry could never run.
            // Holding the adapter through a weak reference avoids that.
            WeakReference weakThis = new WeakReference(this);
            m_availabilityHandler = (s, e) =>
            {
                // Target becomes null once the adapter has been collected, and the notification is
                // then dropped.
                IsolatedRuntimeAdapter target = (IsolatedRuntimeAdapter)weakThis.Target;
                if (target != null)
                {
                    target.Manager_ProcessAvailabilityChanged(s, e);
                }
            };
            m_manager.ProcessAvailabilityChanged += m_availabilityHandler;
        }
        #endregion

        #region Service Managment
        /// <summary>
        /// Handle process availabilty changes, deciding whether to monitor or stop the local service monitoring thread.
        /// </summary>
        /// <param name="sender">The ServiceHostProcessManager.</param>
        /// <param name="e">Whether the process has become available.</param>
        private void Manager_ProcessAvailabilityChanged(object sender, EventArgs<bool> e)
        {
            bool available = e.Data;
            if (available)
            {
                // A true value queues a fresh probe loop on the thread pool; ServiceAvailable only
                // becomes true once that loop gets a call through to the service.
                MonitorServiceAvailabilityAsync();
            }
            else
            {
                // On loss of the process the probe loop is told to stop, every cached adapter is
                // discarded so earlier ids no longer resolve through the cache, and
                // ServiceAvailable is dropped.
                StopServiceMonitorThread();
                m_cache.DiscardContainedAdapters();

                // Use the property to raise the ServiceAvailabilityChanged event.
                ServiceAvailable = false;
            }
        }

        /// <summary>
        /// Stops the local service monitoring thread.
        /// </summary>
        private void StopServiceMonitorThread()
        {
            // Only clears the shared flag. A running loop sees it at its next check of the while
            // condition, after finishing its current attempt and the two-second sleep.
            m_monitorServiceAvailability = false;
        }

        /// <summary>
        /// Starts a thread that ascertains whether the local service can be accessed.
        /// </summary>
        private void MonitorServiceAvailabilityAsync()
        {
            // The flag is set before queuing so the worker's first check of the loop condition
            // sees true; it is the same flag StopServiceMonitorThread and Dispose clear.
            m_monitorServiceAvailability = true;
            ThreadPool.QueueUserWorkItem(new WaitCallback(MonitorServiceAvailability));
        }

        /// <summary>
        /// Monitors the local service availability.  Should not thrown an exception.  (Recommended to be invoked in a thread.)
        /// </summary>
        /// <param name="state">Not used.</param>
        private void MonitorServiceAvailability(object state)
        {
            // Create and cache a basic Project to be used in testing service availability.
            IProject project = CreateProject();

            // Each pass creates a monitor adapter without the availability check, tries one
            // execution of the probe project, and disposes the adapter. Success sets
            // ServiceAvailable and ends the loop. A LicenceException ends it with ServiceAvailable
            // unchanged. Any other exception leaves the flag set, so the next attempt follows
            // about two seconds later, for example attempts at roughly 0 s, 2 s, 4 s plus each
            // call's own duration.
            while (m_monitorServiceAvailability)
            {
                ServiceMonitorExecutionAdapter adapter = CreateServiceMonitorExecutionAdapter();
                try
                {
                    // Important that no outside exceptions are thrown (especially within the secondary thread), since it wouldn't be handled.
                    try
                    {
                        // "Execute" the project.
                        adapter.Execute(project);

                        // It worked, so the service is available and no further checking should take place.
                        ServiceAvailable = true;
                        // The flag is cleared rather than breaking out, so this pass still sleeps
                        // two seconds before the loop condition ends it.
                        m_monitorServiceAvailability = false;
                    }
                    catch (LicenceException)
                    {
                        // Fatal.  Let's not continue to try and monitor service availablity.
                        m_monitorServiceAvailability = false;
                    }
                    catch
                    {
                        // The service is not available (or something else has gone wrong).
                        // No other action to be taken currently.
                    }
                }
                finally
                {
                    // Disposed on every outcome, including success and LicenceException, since the
                    // next pass builds a new adapter.
                    adapter.Dispose();
                }

                // Wait2s until next communication attempt.
                Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Builds the probe project that MonitorServiceAvailability executes: a new project whose
        /// input is connected directly to its output. It is created once per monitoring run and
        /// reused for every attempt.
        /// </summary>
        private static IProject CreateProject()
        {
            IProject project = new DALLETRA.TransformFramework.Features.Projects.Project();
            project.Input.Connect(project.Output);
            return project;
        }

        /// <summary>
        /// Opens the connection to the remote service.
        /// </summary>
        public void Open()
        {
            // CheckLicence is inherited from RuntimeCore and runs before the manager is touched.
            // After Open, readiness is reported first through ProcessAvailabilityChanged and then
            // through ServiceAvailable once the probe succeeds.
            CheckLicence();

            ServiceHostProcessManager manager = GetManager();
            manager.Open(ClientId);
        }
        #endregion
        #region Lifecycle
        #region Single-call
        #region Execute
        /// <summary>
        /// Synchronous execution: a one-time adapter is created and used for exactly one call, then
        /// ExecuteOnce disposes it. Creation throws ObjectDisposedException after Dispose, or
        /// InvalidOperationException while ServiceAvailable is false. Nothing is registered in the
        /// cache, so no id exists. The other overloads differ only in the arguments passed through.
        /// </summary>
        public IOperationResult Execute(string filePath)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(), adapter => adapter.Execute(filePath));
        }

        /// <summary>
        /// args must be non-null; its Log, OperationTimeout and UseOperationTimeout values are
        /// copied onto the adapter before the call.
        /// </summary>
        public IOperationResult Execute(string filePath, IStartupArgs args)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(args), adapter => adapter.Execute(filePath));
        }

        public IOperationResult Execute(string filePath, object data)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(), adapter => adapter.Execute(filePath, data));
        }

        public IOperationResult Execute(string filePath, object data, IStartupArgs args)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(args), adapter => adapter.Execute(filePath, data));
        }

        public IOperationResult Execute(string filePath, string signature)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(), adapter => adapter.Execute(filePath, signature));
        }

        public IOperationResult Execute(string filePath, string signature, IStartupArgs args)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(args), adapter => adapter.Execute(filePath, signature));
        }

        public IOperationResult Execute(string filePath, object data, string signature)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(), adapter => adapter.Execute(filePath, data, signature));
        }

        public IOperationResult Execute(string filePath, object data, string signature, IStartupArgs args)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(args), adapter => adapter.Execute(filePath, data, signature));
        }

        /// <summary>
        /// The assembly overloads take an assembly and resource name in place of a file path and
        /// pass them unchanged to the adapter's matching Execute.
        /// </summary>
        public IOperationResult Execute(Assembly assembly, string resourceName)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(), adapter => adapter.Execute(assembly, resourceName));
        }

        public IOperationResult Execute(Assembly assembly, string resourceName, IStartupArgs args)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(args), adapter => adapter.Execute(assembly, resourceName));
        }

        public IOperationResult Execute(Assembly assembly, string resourceName, object data)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(), adapter => adapter.Execute(assembly, resourceName, data));
        }

        public IOperationResult Execute(Assembly assembly, string resourceName, object data, IStartupArgs args)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(args), adapter => adapter.Execute(assembly, resourceName, data));
        }

        public IOperationResult Execute(Assembly assembly, string resourceName, string signature)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(), adapter => adapter.Execute(assembly, resourceName, signature));
        }

        public IOperationResult Execute(Assembly assembly, string resourceName, string signature, IStartupArgs args)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(args), adapter => adapter.Execute(assembly, resourceName, signature));
        }

        public IOperationResult Execute(Assembly assembly, string resourceName, object data, string signature)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(), adapter => adapter.Execute(assembly, resourceName, data, signature));
        }

        public IOperationResult Execute(Assembly assembly, string resourceName, object data, string signature, IStartupArgs args)
        {
            return ExecuteOnce(CreateOneTimeExecutionAdapter(args), adapter => adapter.Execute(assembly, resourceName, data, signature));
        }
        #endregion

        #region Register & Invoke
        /// <summary>
        /// Creates and registers a one-time adapter, returning the cache id with the adapter.
        /// BeginExecute uses this, and its id must remain valid until EndExecute.
        /// </summary>
        private Tuple<int, OneTimeExecutionAdapter> RegisterOneTimeExecutionAdapter()
        {
            OneTimeExecutionAdapter adapter = CreateOneTimeExecutionAdapter();
            return RegisterAdapter(adapter);
        }

        private Tuple<int, OneTimeExecutionAdapter> RegisterOneTimeExecutionAdapter(IStartupArgs args)
        {
            OneTimeExecutionAdapter adapter = CreateOneTimeExecutionAdapter(args);
            return RegisterAdapter(adapter);
        }

        /// <summary>
        /// Same for repeated-invocation adapters; Load and BeginLoad use this, and the id then
        /// serves ProjectLoaded, Invoke, EndLoad, EndInvoke and Unload.
        /// </summary>
        private Tuple<int, RepeatedInvocationAdapter> RegisterRepeatedInvocationAdapter()
        {
            RepeatedInvocationAdapter adapter = CreateRepeatedInvocationAdapter();
            return RegisterAdapter(adapter);
        }

        private Tuple<int, RepeatedInvocationAdapter> RegisterRepeatedInvocationAdapter(IStartupArgs args)
        {
            RepeatedInvocationAdapter adapter = CreateRepeatedInvocationAdapter(args);
            return RegisterAdapter(adapter);
        }

        /// <summary>
        /// Being protected and generic, it accepts any adapter type, including ones a subclass
        /// creates. The tuple pairs the new id (Item1) with the adapter (Item2).
        /// </summary>
        protected Tuple<int, T> RegisterAdapter<T>(T adapter)
        {
            int id = m_cache.Register(adapter);
            return new Tuple<int, T>(id, adapter);
        }

        /// <summary>
        /// Returns the cached object for an id typed as object; callers test or cast it to the
        /// adapter kind they expect.
        /// </summary>
        protected object GetRegisteredItem(int id)
        {
            return m_cache.GetRegisteredItem(id);
        }
        #endregion

        #region Async
        /// <summary>
        /// Registration comes first, so the adapter is already findable by id when the Begin call
        /// runs. If the Begin call throws, the entry is removed before the exception propagates, so
        /// a failed start leaves no id in the cache.
        /// </summary>
        private IKeyedAsyncResult RegisterAndInvoke(Func<OneTimeExecutionAdapter, IAsyncResult> func)
        {
            Tuple<int, OneTimeExecutionAdapter> t = RegisterOneTimeExecutionAdapter();
            try
            {
                return Invoke<OneTimeExecutionAdapter, IBasicProjectService>(func, t);
            }
            catch
            {
                DeregisterAdapter(t.Item1);
                throw;
            }
        }

        /// <summary>
        /// Same as the overload above, with the startup settings from args applied to the adapter
        /// before it is registered.
        /// </summary>
        private IKeyedAsyncResult RegisterAndInvoke(Func<OneTimeExecutionAdapter, IAsyncResult> func, IStartupArgs args)
        {
            Tuple<int, OneTimeExecutionAdapter> t = RegisterOneTimeExecutionAdapter(args);
            try
            {
                return Invoke<OneTimeExecutionAdapter, IBasicProjectService>(func, t);
            }
            catch
            {
                DeregisterAdapter(t.Item1);
                throw;
            }
        }

        /// <summary>
        /// Runs the Begin delegate on the tuple's adapter and wraps the returned IAsyncResult with
        /// the tuple's id in a KeyedAsyncResult. That pairing is how End calls later find the
        /// adapter.
        /// </summary>
        protected IKeyedAsyncResult Invoke<T, U>(Func<T, IAsyncResult> func, Tuple<int, T> t) where T : ProjectRuntimeAdapterBase<U> where U : IBasicProjectService
        {
            T adapter = t.Item2;
            IAsyncResult result = func(adapter);
            return new KeyedAsyncResult(result, t.Item1);
        }
        #endregion

        #region Async Execute
        /// <summary>
        /// The callback and state object are passed to the adapter unchanged. EndExecute needs the
        /// KeyedAsyncResult returned here, because only it carries the cache id.
        /// </summary>
        public IKeyedAsyncResult BeginExecute(string filePath, AsyncCallback userCallback, object stateObject)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(filePath, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        /// <summary>
        /// Overloads taking IStartupArgs differ only in using the RegisterAndInvoke overload that
        /// applies those settings to the adapter first.
        /// </summary>
        public IKeyedAsyncResult BeginExecute(string filePath, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(filePath, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        public IKeyedAsyncResult BeginExecute(string filePath, object data, AsyncCallback userCallback, object stateObject)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(filePath, data, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginExecute(string filePath, object data, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(filePath, data, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        public IKeyedAsyncResult BeginExecute(string filePath, string signature, AsyncCallback userCallback, object stateObject)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(filePath, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginExecute(string filePath, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(filePath, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        public IKeyedAsyncResult BeginExecute(string filePath, object data, string signature, AsyncCallback userCallback, object stateObject)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(filePath, data, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginExecute(string filePath, object data, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(filePath, data, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        /// <summary>
        /// Assembly-based Begin overloads follow the same pattern, passing the assembly and
        /// resource name through in place of a file path.
        /// </summary>
        public IKeyedAsyncResult BeginExecute(Assembly assembly, string resourceName, AsyncCallback userCallback, object stateObject)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(assembly, resourceName, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginExecute(Assembly assembly, string resourceName, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(assembly, resourceName, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        public IKeyedAsyncResult BeginExecute(Assembly assembly, string resourceName, object data, AsyncCallback userCallback, object stateObject)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(assembly, resourceName, data, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginExecute(Assembly assembly, string resourceName, object data, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(assembly, resourceName, data, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        public IKeyedAsyncResult BeginExecute(Assembly assembly, string resourceName, string signature, AsyncCallback userCallback, object stateObject)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(assembly, resourceName, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginExecute(Assembly assembly, string resourceName, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(assembly, resourceName, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        public IKeyedAsyncResult BeginExecute(Assembly assembly, string resourceName, object data, string signature, AsyncCallback userCallback, object stateObject)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(assembly, resourceName, data, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginExecute(Assembly assembly, string resourceName, object data, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<OneTimeExecutionAdapter, IAsyncResult> func = a =>
            {
                return a.BeginExecute(assembly, resourceName, data, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }
        #endregion
        #endregion
        #region Repeated-call
        #region Load
        /// <summary>
        /// Synchronous registration path for Load. It registers a repeated-invocation adapter, runs
        /// the load on it, and returns the id; the adapter then stays cached until Unload. A
        /// throwing load is deregistered first, so a failed Load leaves no id behind.
        /// </summary>
        private int RegisterAndInvoke(Action<RepeatedInvocationAdapter> action)
        {
            Tuple<int, RepeatedInvocationAdapter> t = RegisterRepeatedInvocationAdapter();
            try
            {
                return Invoke(action, t);
            }
            catch
            {
                DeregisterAdapter(t.Item1);
                throw;
            }
        }

        private int RegisterAndInvoke(Action<RepeatedInvocationAdapter> action, IStartupArgs args)
        {
            Tuple<int, RepeatedInvocationAdapter> t = RegisterRepeatedInvocationAdapter(args);
            try
            {
                return Invoke(action, t);
            }
            catch
            {
                DeregisterAdapter(t.Item1);
                throw;
            }
        }

        /// <summary>
        /// Runs the action and returns the tuple's id. For example, if the cache assigned 7, Load
        /// returns 7, and Invoke(7) later reaches the same adapter.
        /// </summary>
        private static int Invoke(Action<RepeatedInvocationAdapter> action, Tuple<int, RepeatedInvocationAdapter> t)
        {
            action(t.Item2);
            return t.Item1;
        }

        /// <summary>
        /// The Load overloads choose a file or assembly source and an optional signature. The
        /// returned int is the handle for ProjectLoaded, Invoke, BeginInvoke, EndInvoke and Unload.
        /// </summary>
        public int Load(string filePath)
        {
            Action<RepeatedInvocationAdapter> action = a => a.Load(filePath);
            return RegisterAndInvoke(action);
        }

        public int Load(string filePath, IStartupArgs args)
        {
            Action<RepeatedInvocationAdapter> action = a => a.Load(filePath);
            return RegisterAndInvoke(action, args);
        }

        public int Load(string filePath, string signature)
        {
            Action<RepeatedInvocationAdapter> action = a => a.Load(filePath, signature);
            return RegisterAndInvoke(action);
        }

        public int Load(string filePath, string signature, IStartupArgs args)
        {
            Action<RepeatedInvocationAdapter> action = a => a.Load(filePath, signature);
            return RegisterAndInvoke(action, args);
        }

        public int Load(Assembly assembly, string resourceName)
        {
            Action<RepeatedInvocationAdapter> action = a => a.Load(assembly, resourceName);
            return RegisterAndInvoke(action);
        }

        public int Load(Assembly assembly, string resourceName, IStartupArgs args)
        {
            Action<RepeatedInvocationAdapter> action = a => a.Load(assembly, resourceName);
            return RegisterAndInvoke(action, args);
        }

        public int Load(Assembly assembly, string resourceName, string signature)
        {
            Action<RepeatedInvocationAdapter> action = a => a.Load(assembly, resourceName, signature);
            return RegisterAndInvoke(action);
        }

        public int Load(Assembly assembly, string resourceName, string signature, IStartupArgs args)
        {
            Action<RepeatedInvocationAdapter> action = a => a.Load(assembly, resourceName, signature);
            return RegisterAndInvoke(action, args);
        }
        #endregion

        #region Async Load
        /// <summary>
        /// Async Load start, with the same cleanup rule: the adapter is deregistered if BeginLoad
        /// throws. On success it stays cached past EndLoad so the id remains usable for invocation.
        /// </summary>
        private IKeyedAsyncResult RegisterAndInvoke(Func<RepeatedInvocationAdapter, IAsyncResult> func)
        {
            Tuple<int, RepeatedInvocationAdapter> t = RegisterRepeatedInvocationAdapter();
            try
            {
                return Invoke<RepeatedInvocationAdapter, IBasicProjectService>(func, t);
            }
            catch
            {
                DeregisterAdapter(t.Item1);
                throw;
            }
        }

        private IKeyedAsyncResult RegisterAndInvoke(Func<RepeatedInvocationAdapter, IAsyncResult> func, IStartupArgs args)
        {
            Tuple<int, RepeatedInvocationAdapter> t = RegisterRepeatedInvocationAdapter(args);
            try
            {
                return Invoke<RepeatedInvocationAdapter, IBasicProjectService>(func, t);
            }
            catch
            {
                DeregisterAdapter(t.Item1);
                throw;
            }
        }

        /// <summary>
        /// Starts an operation on an adapter already cached under id, without registering anything.
        /// The KeyedAsyncResult reuses that id so EndInvoke finds the same adapter. Nothing is
        /// deregistered if func throws, since the entry belongs to the earlier Load.
        /// </summary>
        private IKeyedAsyncResult Invoke(int id, Func<RepeatedInvocationAdapter, IAsyncResult> func)
        {
            RepeatedInvocationAdapter adapter = m_cache.GetRegisteredRepeatedInvocationAdapter(id);
            IAsyncResult result = func(adapter);
            return new KeyedAsyncResult(result, id);
        }

        /// <summary>
        /// Each BeginLoad overload only builds the delegate for the adapter's matching BeginLoad
        /// and hands it to RegisterAndInvoke.
        /// </summary>
        public IKeyedAsyncResult BeginLoad(string filePath, AsyncCallback userCallback, object stateObject)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginLoad(filePath, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginLoad(string filePath, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginLoad(filePath, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        public IKeyedAsyncResult BeginLoad(string filePath, string signature, AsyncCallback userCallback, object stateObject)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginLoad(filePath, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginLoad(string filePath, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginLoad(filePath, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        public IKeyedAsyncResult BeginLoad(Assembly assembly, string resourceName, AsyncCallback userCallback, object stateObject)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginLoad(assembly, resourceName, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginLoad(Assembly assembly, string resourceName, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginLoad(assembly, resourceName, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }

        public IKeyedAsyncResult BeginLoad(Assembly assembly, string resourceName, string signature, AsyncCallback userCallback, object stateObject)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginLoad(assembly, resourceName, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func);
        }

        public IKeyedAsyncResult BeginLoad(Assembly assembly, string resourceName, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginLoad(assembly, resourceName, signature, userCallback, stateObject);
            };

            return RegisterAndInvoke(func, args);
        }
        #endregion

        #region End Load
        /// <summary>
        /// Finishes a BeginLoad; a null result fails the argument check. Unlike EndExecute, the
        /// adapter stays in the cache, because the same id is used afterwards for Invoke and
        /// Unload.
        /// </summary>
        public void EndLoad(IKeyedAsyncResult result)
        {
            ArgumentValidator.CheckForNullReference(result, "result");
            RepeatedInvocationAdapter adapter = m_cache.GetRegisteredRepeatedInvocationAdapter(result.Id);

            adapter.EndLoad(result.Result);
        }
        #endregion
        #region ProjectLoaded
        public bool ProjectLoaded(int id)
        {
            // The Try lookup lets an unknown id yield false instead of throwing. The result is
            // true only when an adapter is found and it reports its project loaded.
            RepeatedInvocationAdapter adapter = m_cache.TryGetRegisteredRepeatedInvocationAdapter(id);
            return adapter != null && adapter.ProjectLoaded;
        }
        #endregion

        #region Invoke
        /// <summary>
        /// Runs the project loaded under id synchronously. The adapter remains cached, so Invoke
        /// can be repeated until Unload.
        /// </summary>
        public IOperationResult Invoke(int id)
        {
            RepeatedInvocationAdapter adapter = m_cache.GetRegisteredRepeatedInvocationAdapter(id);
            return adapter.Invoke();
        }

        public IOperationResult Invoke(int id, object data)
        {
            RepeatedInvocationAdapter adapter = m_cache.GetRegisteredRepeatedInvocationAdapter(id);
            return adapter.Invoke(data);
        }
        #endregion
        #region Async Invoke
        /// <summary>
        /// Starts an invocation on the adapter cached under id; pass the returned keyed result to
        /// EndInvoke.
        /// </summary>
        public IKeyedAsyncResult BeginInvoke(int id, AsyncCallback userCallback, object stateObject)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginInvoke(userCallback, stateObject);
            };

            return Invoke(id, func);
        }

        public IKeyedAsyncResult BeginInvoke(int id, object data, AsyncCallback userCallback, object stateObject)
        {
            Func<RepeatedInvocationAdapter, IAsyncResult> func = a =>
            {
                return a.BeginInvoke(data, userCallback, stateObject);
            };

            return Invoke(id, func);
        }
        #endregion

        #region End Invoke
        /// <summary>
        /// Looks the adapter up by the id carried in the keyed result and hands it the inner
        /// IAsyncResult. The entry is not deregistered, so further invocations on the id are still
        /// possible.
        /// </summary>
        public IOperationResult EndInvoke(IKeyedAsyncResult result)
        {
            ArgumentValidator.CheckForNullReference(result, "result");
            RepeatedInvocationAdapter adapter = m_cache.GetRegisteredRepeatedInvocationAdapter(result.Id);

            return adapter.EndInvoke(result.Result);
        }
        #endregion
        #region Terminate
        /// <summary>
        /// The id is looked up as a one-time adapter, so this applies to ids from BeginExecute.
        /// Terminate does not deregister; EndExecute is what removes the entry.
        /// </summary>
        public void Terminate(int id)
        {
            OneTimeExecutionAdapter adapter = m_cache.GetRegisteredOneTimeExecutionAdapter(id);
            adapter.Terminate();
        }
        #endregion
        #region Unload
        /// <summary>
        /// The lookup happens before the try, so a lookup failure leaves the cache untouched. Once
        /// the adapter is found, the entry is removed even if Unload throws, so the id is invalid
        /// afterwards in either case.
        /// </summary>
        public void Unload(int id)
        {
            RepeatedInvocationAdapter adapter = m_cache.GetRegisteredRepeatedInvocationAdapter(id);

            try
            {
                adapter.Unload();
            }
            finally
            {
                DeregisterAdapter(id);
            }
        }

        private void DeregisterAdapter(int id)
        {
            m_cache.DeregisterAdapter(id);
        }
        #endregion
        #endregion

        #region EndExecute/EndQuery
        /// <summary>
        /// Ends a registered asynchronous execution, and once the lookup succeeds the finally block
        /// frees its id whether ending succeeds or throws. Each BeginExecute id thus serves exactly
        /// one EndExecute. One-time adapters are handled here; any other cached object goes to the
        /// virtual overload below.
        /// </summary>
        public IOperationResult EndExecute(IKeyedAsyncResult result)
        {
            ArgumentValidator.CheckForNullReference(result, "result");

            object adapter = m_cache.GetRegisteredItem(result.Id);
            IAsyncResult operationResult = result.Result;
            try
            {
                if (adapter is OneTimeExecutionAdapter)
                {
                    return ((OneTimeExecutionAdapter)adapter).EndExecute(operationResult);
                }

                return EndExecute(operationResult, adapter);
            }
            finally
            {
                DeregisterAdapter(result.Id);
            }
        }

        /// <summary>
        /// Base behaviour for cached objects that are not one-time adapters is to throw
        /// InvalidOperationException; the caller still deregisters the id afterwards.
        /// </summary>
        protected virtual IOperationResult EndExecute(IAsyncResult result, object adapter)
        {
            throw new InvalidOperationException();
        }
        #endregion
        #endregion

        #region Private Implementation
        #region "Create" Methods
        /// <summary>
        /// Runs one call on a one-time adapter and disposes the adapter afterwards.
        /// </summary>
        private static IOperationResult ExecuteOnce(OneTimeExecutionAdapter adapter, Func<OneTimeExecutionAdapter, IOperationResult> execute)
        {
            // The adapter is disposed whether execute returns or throws.
            try
            {
                return execute(adapter);
            }
            finally
            {
                adapter.Dispose();
            }
        }

        private OneTimeExecutionAdapter CreateOneTimeExecutionAdapter()
        {
            // The address is read from the manager each time an adapter is created. Passing true
            // requests the disposed and availability checks.
            return CreateAdapter<OneTimeExecutionAdapter, IBasicProjectService>(m => m.BasicProjectServiceAddress, true);
        }

        private OneTimeExecutionAdapter CreateOneTimeExecutionAdapter(IStartupArgs args)
        {
            OneTimeExecutionAdapter adapter = CreateOneTimeExecutionAdapter();
            ApplyStartupArgs<OneTimeExecutionAdapter, IBasicProjectService>(adapter, args);

            return adapter;
        }

        private ServiceMonitorExecutionAdapter CreateServiceMonitorExecutionAdapter()
        {
            // Passes false for the checks: the probe runs while ServiceAvailable is still false,
            // and CheckStateIsValid would reject every attempt.
            return CreateAdapter<ServiceMonitorExecutionAdapter, IBasicProjectService>(m => m.BasicProjectServiceAddress, false);
        }

        private RepeatedInvocationAdapter CreateRepeatedInvocationAdapter()
        {
            return CreateAdapter<RepeatedInvocationAdapter, IBasicProjectService>(m => m.BasicProjectServiceAddress, true);
        }

        private RepeatedInvocationAdapter CreateRepeatedInvocationAdapter(IStartupArgs args)
        {
            RepeatedInvocationAdapter adapter = CreateRepeatedInvocationAdapter();
            ApplyStartupArgs<RepeatedInvocationAdapter, IBasicProjectService>(adapter, args);

            return adapter;
        }
        #endregion

        /// <summary>
        /// Builds a project-runtime adapter in a fixed order: optional state checks, then the
        /// manager, the address from addrFunc, and a new binding. The adapter is then constructed
        /// by reflection and given the inherited PingIntervalSeconds. It also receives the client
        /// id when one is set. For example, a null ClientId leaves the adapter without a client id,
        /// while a Guid value reaches it through SetClientId.
        /// </summary>
        internal T CreateAdapter<T, U>(Func<ServiceHostProcessManager, string> addrFunc, bool performChecks) where T : ProjectRuntimeAdapterBase<U> where U : IBasicProjectService
        {
            if (performChecks)
            {
                CheckStateIsValid();
            }

            // When performChecks is false, this call is the only disposal guard, throwing
            // ObjectDisposedException once m_manager is null.
            ServiceHostProcessManager manager = GetManager();

            string address = addrFunc(manager);
            Binding binding = CreateBinding();

            T adapter = CreateAdapter<T, U>(address, binding);

            adapter.PingIntervalSeconds = PingIntervalSeconds;
            Guid? clientId = ClientId;

            if (clientId.HasValue)
            {
                adapter.SetClientId(clientId.Value);
            }

            return adapter;
        }

        private T CreateAdapter<T, U>(string address, Binding binding) where T : ProjectRuntimeAdapterBase<U> where U : IBasicProjectService
        {
            // Reflection is used because a generic constraint can only require a parameterless
            // constructor. GetConstructor with a type array finds a public instance constructor
            // taking exactly string then Binding.
            ConstructorInfo constructor = typeof(T).GetConstructor(new Type[] { typeof(string), typeof(Binding) });
            if (constructor == null)
            {
                // For a type named Foo the message reads: Type 'Foo' does not support a
                // constructor with two arguments of type 'String' and 'Binding'.
                throw new InvalidOperationException(
                    string.Format("Type '{0}' does not support a constructor with two arguments of type '{1}' and '{2}'.",
                    typeof(T).Name, typeof(string).Name, typeof(Binding).Name));
            }

            return (T)constructor.Invoke(new object[] { address, binding });
        }

        /// <summary>
        /// args must be non-null. Only Log, OperationTimeout and UseOperationTimeout are copied, so
        /// the adapter keeps its own values for anything else.
        /// </summary>
        private void ApplyStartupArgs<T, U>(T adapter, IStartupArgs args) where T : ProjectRuntimeAdapterBase<U> where U : IBasicProjectService
        {
            adapter.Log = args.Log;
            adapter.OperationTimeout = args.OperationTimeout;
            adapter.UseOperationTimeout = args.UseOperationTimeout;
        }

        /// <summary>
        /// Disposal is checked before availability. Any call that creates an adapter before the
        /// probe loop's first success, such as Execute straight after Open, fails with the
        /// InvalidOperationException below.
        /// </summary>
        private void CheckStateIsValid()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(null);
            }

            if (!ServiceAvailable)
            {
                throw new InvalidOperationException("The remote service is not available.  Be sure to invoke the Open() method and " +
                    "either check the ServiceAvailable property periodically or wait until the ServiceAvailabilityChanged event is " +
                    "triggered with a true value for its data.");
            }
        }

        /// <summary>
        /// A new binding is built for each adapter from the binding configuration name that
        /// ServiceHostProcessManager exposes.
        /// </summary>
        private static Binding CreateBinding()
        {
            return BindingHelper.CreateBinding(ServiceHostProcessManager.BindingConfigurationName);
        }
        #endregion

        #region Process Management
        #region Close
        /// <summary>
        /// Closes the connection to the remote service.
        /// </summary>
        public void Close()
        {
            // Throws ObjectDisposedException after Dispose. ServiceAvailable changes here only if
            // the manager then raises ProcessAvailabilityChanged with false.
            ServiceHostProcessManager manager = GetManager();

            manager.Close();
        }
        #endregion
        #region ProcessAvailable
        /// <summary>
        /// Whether the host process is available, i.e. started and ready to accept connections.
        /// </summary>
        public bool ProcessAvailable
        {
            get
            {
                // Read straight from the manager, unlike ServiceAvailable, which this instance
                // tracks itself.
                ServiceHostProcessManager manager = GetManager();
                return manager.ProcessAvailable;
            }
        }
        #endregion
        #region ProcessAvailabilityChanged
        /// <summary>
        /// Raised when the host process has become available or unavailable.  On change to available, the ServiceAvailable property
        /// will still have to be monitored to determine when the Project Service is accessible.
        /// </summary>
        public event EventHandler<EventArgs<bool>> ProcessAvailabilityChanged
        {
            // Subscriptions are forwarded to the manager and held by it, not stored in this
            // instance. After Dispose, both add and remove throw ObjectDisposedException.
            add
            {
                ServiceHostProcessManager manager = GetManager();
                manager.ProcessAvailabilityChanged += value;
            }
            remove
            {
                ServiceHostProcessManager manager = GetManager();
                manager.ProcessAvailabilityChanged -= value;
            }
        }
        #endregion
        #region ServiceAvailable
        /// <summary>
        /// Whether the service itself is available, i.e. can be accessed by a client.
        /// </summary>
        /// <remarks>This is needed, as sometimes the service will not be available after the process has started
        /// e.g. during service recycling.</remarks>
        public bool ServiceAvailable
        {
            get
            {
                return m_serviceAvailable;
            }
            private set
            {
                // The event is raised only on an actual change. For example, setting false when
                // the value is already false, as when the process is lost before any probe
                // succeeded, raises nothing.
                if (m_serviceAvailable != value)
                {
                    m_serviceAvailable = value;
                    OnServiceAvailabilityChanged(value);
                }
            }
        }
        #endregion
        #region ServiceAvailabilityChanged
        /// <summary>
        /// Raised when the service availability has changed.
        /// The OperationContext can be the one for the local service monitoring thread.
        /// </summary>
        public event EventHandler<EventArgs<bool>> ServiceAvailabilityChanged;

        /// <summary>
        /// Raised when the service availability has changed.
        /// The OperationContext can be the one for the local service monitoring thread.
        /// </summary>
        /// <param name="available">Whether the service has become available.</param>
        protected virtual void OnServiceAvailabilityChanged(bool available)
        {
            // Copied to a local first, so a handler removed on another thread between the null
            // check and the call cannot cause a NullReferenceException. When the change comes from
            // the probe loop, handlers run on that thread-pool thread.
            EventHandler<EventArgs<bool>> handler = ServiceAvailabilityChanged;
            if (handler != null)
            {
                handler(this, new EventArgs<bool>(available));
            }
        }
        #endregion
        #region GetManager
        internal ServiceHostProcessManager GetManager()
        {
            // m_manager is read once into a local, so a concurrent Dispose nulling the field
            // cannot act between the check and the return.
            ServiceHostProcessManager manager = m_manager;
            if (manager == null)
            {
                throw new ObjectDisposedException(null);
            }

            return manager;
        }
        #endregion

        #region Disposed
        /// <summary>
        /// Whether this instance has been disposed.
        /// </summary>
        public bool Disposed
        {
            // Disposal is recorded only by m_manager being null; there is no separate flag.
            get { return m_manager == null; }
        }

        /// <summary>
        /// Same test as the start of CheckStateIsValid, without the availability requirement.
        /// </summary>
        protected void CheckDisposed()
        {
            if (Disposed)
            {
                throw new ObjectDisposedException(null);
            }
        }
        #endregion
        #region Dispose
        /// <summary>
        /// Override of the RuntimeCore hook: an invalidated licence disposes this instance, so
        /// later manager-based calls throw ObjectDisposedException.
        /// </summary>
        protected override void OnLicenceInvalidated()
        {
            Dispose();
        }

        /// <summary>
        /// Closes the connection to the service for this instance, disconnecting it from the service completely.
        /// Once this instance is disposed, it cannot be reused.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) has already removed the static entry, so suppressing finalization
            // skips only a repeat of that removal.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes managed resources in subclasses as required.
        /// </summary>
        /// <param name="disposing">Finalizer calls with 'false'.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Managed teardown runs only from Dispose. It stops the probe loop, detaches the
            // handler, disposes the manager and nulls the field, which is what makes Disposed
            // true. A second call finds m_manager null and skips this block.
            if (disposing)
            {
                m_monitorServiceAvailability = false;

                ServiceHostProcessManager manager = m_manager;
                if (manager != null)
                {
                    // The same delegate instance attached in the constructor is removed here,
                    // which is why it is kept in a field.
                    manager.ProcessAvailabilityChanged -= m_availabilityHandler;
                    manager.Dispose();
                    m_manager = null;
                }
            }

            // Runs on both paths, so the static entry is removed whether the adapter is disposed
            // or finalized. Removing an id that is already gone, as on a repeated Dispose, makes
            // Dictionary.Remove return false without throwing.
            Deregister(m_id);
        }

        /// <summary>
        /// Finalizer path: only the static table entry is removed. The manager is not disposed
        /// here, since managed objects may already have been finalized.
        /// </summary>
        ~IsolatedRuntimeAdapter()
        {
            Dispose(false);
        }
        #endregion

        private static int GetNextAdapterId()
        {
            // Interlocked.Increment returns the new value atomically, so the first adapter gets 1
            // and the second gets 2, and concurrent constructors receive different ids.
            return Interlocked.Increment(ref s_nextId);
        }

        private static ServiceHostProcessManager Register(int id, string hostAppPathOverride)
        {
            ServiceHostProcessManager manager = null;
            // The check and the insert happen under one lock on the dictionary, the same lock
            // Deregister takes. A repeated id throws instead of replacing an existing manager.
            lock (s_indexedProcesses)
            {
                if (s_indexedProcesses.ContainsKey(id))
                {
                    throw new InvalidOperationException("The key has already been registered.");
                }

                // Each adapter gets its own manager. The override path is passed through and is
                // null when the adapter is created through the public constructor.
                manager = new ServiceHostProcessManager() { HostAppPathOverride = hostAppPathOverride };
                s_indexedProcesses[id] = manager;
            }

            return manager;
        }

        private static void Deregister(int id)
        {
            lock (s_indexedProcesses)
            {
                s_indexedProcesses.Remove(id);
            }
        }
        #endregion

        #region IIsolatedRuntimeAdapter Members

        /// <summary>
        /// COM has no overloading, so IIsolatedRuntimeAdapter gives each overload its own name and
        /// these explicit members forward to them. Init means an IStartupArgs argument is added,
        /// WithData adds a data object, and WithSignature adds a signature string. Only the
        /// file-path overloads are mapped here; the Assembly overloads are public only on the
        /// class.
        /// </summary>
        void IIsolatedRuntimeAdapter.Open()
        {
            Open();
        }

        IOperationResult IIsolatedRuntimeAdapter.Execute(string filePath)
        {
            return Execute(filePath);
        }

        IOperationResult IIsolatedRuntimeAdapter.ExecuteInit(string filePath, IStartupArgs args)
        {
            return Execute(filePath, args);
        }

        IOperationResult IIsolatedRuntimeAdapter.ExecuteWithData(string filePath, object data)
        {
            return Execute(filePath, data);
        }

        IOperationResult IIsolatedRuntimeAdapter.ExecuteWithDataInit(string filePath, object data, IStartupArgs args)
        {
            return Execute(filePath, data, args);
        }

        IOperationResult IIsolatedRuntimeAdapter.ExecuteWithSignature(string filePath, string signature)
        {
            return Execute(filePath, signature);
        }

        IOperationResult IIsolatedRuntimeAdapter.ExecuteWithSignatureInit(string filePath, string signature, IStartupArgs args)
        {
            return Execute(filePath, signature, args);
        }

        IOperationResult IIsolatedRuntimeAdapter.ExecuteWithDataAndSignature(string filePath, object data, string signature)
        {
            return Execute(filePath, data, signature);
        }

        IOperationResult IIsolatedRuntimeAdapter.ExecuteWithDataAndSignatureInit(string filePath, object data, string signature, IStartupArgs args)
        {
            return Execute(filePath, data, signature, args);
        }

        /// <summary>
        /// The Begin members return the keyed result, which the COM client must pass back to the
        /// matching End member.
        /// </summary>
        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginExecute(string filePath, AsyncCallback userCallback, object stateObject)
        {
            return BeginExecute(filePath, userCallback, stateObject);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginExecuteInit(string filePath, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            return BeginExecute(filePath, userCallback, stateObject, args);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginExecuteWithData(string filePath, object data, AsyncCallback userCallback, object stateObject)
        {
            return BeginExecute(filePath, data, userCallback, stateObject);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginExecuteWithDataInit(string filePath, object data, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            return BeginExecute(filePath, data, userCallback, stateObject, args);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginExecuteWithSignature(string filePath, string signature, AsyncCallback userCallback, object stateObject)
        {
            return BeginExecute(filePath, signature, userCallback, stateObject);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginExecuteWithSignatureInit(string filePath, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            return BeginExecute(filePath, signature, userCallback, stateObject, args);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginExecuteWithDataAndSignature(string filePath, object data, string signature, AsyncCallback userCallback, object stateObject)
        {
            return BeginExecute(filePath, data, signature, userCallback, stateObject);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginExecuteWithDataAndSignatureInit(string filePath, object data, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            return BeginExecute(filePath, data, signature, userCallback, stateObject, args);
        }

        IOperationResult IIsolatedRuntimeAdapter.EndExecute(IKeyedAsyncResult result)
        {
            return EndExecute(result);
        }

        void IIsolatedRuntimeAdapter.Terminate(int id)
        {
            Terminate(id);
        }

        int IIsolatedRuntimeAdapter.Load(string filePath)
        {
            return Load(filePath);
        }

        int IIsolatedRuntimeAdapter.LoadInit(string filePath, IStartupArgs args)
        {
            return Load(filePath, args);
        }

        int IIsolatedRuntimeAdapter.LoadWithSignature(string filePath, string signature)
        {
            return Load(filePath, signature);
        }

        int IIsolatedRuntimeAdapter.LoadWithSignatureInit(string filePath, string signature, IStartupArgs args)
        {
            return Load(filePath, signature, args);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginLoad(string filePath, AsyncCallback userCallback, object stateObject)
        {
            return BeginLoad(filePath, userCallback, stateObject);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginLoadInit(string filePath, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            return BeginLoad(filePath, userCallback, stateObject, args);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginLoadWithSignature(string filePath, string signature, AsyncCallback userCallback, object stateObject)
        {
            return BeginLoad(filePath, signature, userCallback, stateObject);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginLoadWithSignatureInit(string filePath, string signature, AsyncCallback userCallback, object stateObject, IStartupArgs args)
        {
            return BeginLoad(filePath, signature, userCallback, stateObject, args);
        }

        void IIsolatedRuntimeAdapter.EndLoad(IKeyedAsyncResult result)
        {
            EndLoad(result);
        }

        bool IIsolatedRuntimeAdapter.ProjectLoaded(int id)
        {
            return ProjectLoaded(id);
        }

        /// <summary>
        /// InvokeWithSignal maps to the Invoke overload that takes no data.
        /// </summary>
        IOperationResult IIsolatedRuntimeAdapter.InvokeWithSignal(int id)
        {
            return Invoke(id);
        }

        IOperationResult IIsolatedRuntimeAdapter.InvokeWithData(int id, object data)
        {
            return Invoke(id, data);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginInvoke(int id, AsyncCallback userCallback, object stateObject)
        {
            return BeginInvoke(id, userCallback, stateObject);
        }

        IKeyedAsyncResult IIsolatedRuntimeAdapter.BeginInvokeWithData(int id, object data, AsyncCallback userCallback, object stateObject)
        {
            return BeginInvoke(id, data, userCallback, stateObject);
        }

        IOperationResult IIsolatedRuntimeAdapter.EndInvoke(IKeyedAsyncResult result)
        {
            return EndInvoke(result);
        }

        void IIsolatedRuntimeAdapter.Unload(int id)
        {
            Unload(id);
        }

        void IIsolatedRuntimeAdapter.Close()
        {
            Close();
        }

        /// <summary>
        /// Read-only to COM. The value changes only through the probe loop and the
        /// process-availability handler.
        /// </summary>
        bool IIsolatedRuntimeAdapter.ServiceAvailable
        {
            get { return ServiceAvailable; }
        }

        /// <summary>
        /// Gives COM clients a way to dispose the manager and remove the static entry at a known
        /// point instead of waiting for finalization.
        /// </summary>
        void IIsolatedRuntimeAdapter.Dispose()
        {
            Dispose();
        }

        #endregion
    }
}
