/*
 * Keeps a single project loaded in a remote service host so that it can be invoked many times,
 * either synchronously or through delegate-based Begin/End pairs, and exposes this to COM through
 * IRepeatedInvocationAdapter. Under m_lockObj, loading moves m_loadState from NotLoaded to Loading
 * to Loaded, and any failure returns it to NotLoaded. Each invocation creates a ManualResetEvent,
 * sends the call through PerformServiceAction, and blocks until a callback sets the event: data or
 * signal received, channel faulted, or session ended. The first output to arrive is returned in an
 * OperationResult together with the status and errors. Async operations store their delegate in a
 * field so the End call can find it, and a second Begin of the same kind before its End throws.
 */
namespace DALLETRA.FrameworkAdapter
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using DALLETRA.TransformFramework.Server;
    using DALLETRA.TransformFramework.Server.Services;

    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ProgId("DALLETRA.RepeatedInvocationAdapter")]
    [Guid("5C931DF5-1CB3-4ACF-8525-0335C3D0CBDE")]
    public sealed class RepeatedInvocationAdapter : ProjectRuntimeAdapterBase<IBasicProjectService>,
                                                    IRepeatedInvocationAdapter
    {
        /// <summary>
        /// Guards the load state transitions, the pending async delegates, the wait handle and the
        /// received output.
        /// </summary>
        private readonly object m_lockObj = new object();
        /// <summary>
        /// Each load slot holds the delegate of a pending BeginLoad until EndLoad clears it;
        /// CheckForExistingAsyncLoadOperation ensures at most one of the four is set at a time.
        /// </summary>
        private Action<string> m_loadFileNoSigAction;
        private Action<string, string> m_loadFileWithSigAction;
        private Action<Assembly, string> m_loadResourceNoSigAction;
        private Action<Assembly, string, string> m_loadResourceWithSigAction;
        /// <summary>
        /// Invoke slots follow the same rule: at most one is set at a time, from BeginInvoke until
        /// EndInvoke.
        /// </summary>
        private Func<IOperationResult> m_invokeNoDataFunc;
        private Func<object, IOperationResult> m_invokeWithDataFunc;
        /// <summary>
        /// Non-null only while a synchronous invocation is waiting; CreateWaitHandle treats a
        /// non-null handle as an invocation in progress.
        /// </summary>
        private ManualResetEvent m_mre;
        /// <summary>
        /// Output captured for the current invocation; ConcludeSynchronousOperation takes it and
        /// resets it to null.
        /// </summary>
        private object m_projectData;
        /// <summary>
        /// Set by ChannelFaulted and rethrown to the waiting caller by CheckException.
        /// </summary>
        private Exception m_exception;
        /// <summary>
        /// Volatile so the unlocked first check in SetDataAndSignalWaitHandle sees writes made by
        /// other threads.
        /// </summary>
        private volatile bool m_outputReceived;
        private ProjectLoadState m_loadState;

        public RepeatedInvocationAdapter() { }

        public RepeatedInvocationAdapter(string hostEndpointUri, System.ServiceModel.Channels.Binding binding)
            : base(hostEndpointUri, binding) { }

        public RepeatedInvocationAdapter(string endpointConfigurationName)
            : base(endpointConfigurationName) { }

        public void Load(string filePath)
        {
            // Bytes are acquired through the callback inside the private Load, so the load-state
            // check runs before any file is read.
            Load(() => LoadFile(filePath, PerformDeserialisationCycle));
        }

        public void Load(Assembly assembly, string resourceName)
        {
            Load(() => LoadResource(assembly, resourceName, PerformDeserialisationCycle));
        }

        /// <summary>
        /// Runs in three steps: under the lock it checks the state and marks Loading, then it
        /// acquires the bytes, then it sends them to the service. A failure in either of the last
        /// two steps resets the state to NotLoaded and rethrows, so a later Load can try again.
        /// </summary>
        private void Load(Func<byte[]> byteAcquirer)
        {
            lock (m_lockObj)
            {
                // Loaded or Unloading throws "already loaded"; Loading throws "load in progress";
                // only NotLoaded lets execution continue.
                CheckForNonNotLoadedProject();
                m_loadState = ProjectLoadState.Loading;
            }

            byte[] bytes;

            try
            {
                bytes = byteAcquirer();
            }
            catch
            {
                m_loadState = ProjectLoadState.NotLoaded;
                throw;
            }

            // The unsigned Load is reached through ILoaderService, and Loaded is recorded only
            // after the service accepts the bytes.
            PerformServiceAction(s =>
                                     {
                                         try
                                         {
                                             ((ILoaderService)s).Load(ClientMode.Interactive, bytes);
                                             m_loadState = ProjectLoadState.Loaded;
                                         }
                                         catch
                                         {
                                             m_loadState = ProjectLoadState.NotLoaded;
                                             throw;
                                         }
                                     });
        }

        /// <summary>
        /// The Load method group resolves to Load(string) from the delegate type; the delegate is
        /// stored under the lock so that EndLoad can call EndInvoke on this same instance.
        /// </summary>
        public IAsyncResult BeginLoad(string filePath, AsyncCallback userCallback, object stateObject)
        {
            lock (m_lockObj)
            {
                // This stops only a second pending async load; a concurrent synchronous Load is
                // stopped later by the load-state check on the worker thread.
                CheckForExistingAsyncLoadOperation();

                m_loadFileNoSigAction = Load;
                return m_loadFileNoSigAction.BeginInvoke(filePath, userCallback, stateObject);
            }
        }

        public IAsyncResult BeginLoad(Assembly assembly, string resourceName, AsyncCallback userCallback, object stateObject)
        {
            lock (m_lockObj)
            {
                CheckForExistingAsyncLoadOperation();

                m_loadResourceNoSigAction = Load;
                return m_loadResourceNoSigAction.BeginInvoke(assembly, resourceName, userCallback, stateObject);
            }
        }

        /// <summary>
        /// All four slots are checked, so a pending file load also blocks an async resource load
        /// and the reverse.
        /// </summary>
        private void CheckForExistingAsyncLoadOperation()
        {
            if (m_loadFileNoSigAction != null ||
                m_loadFileWithSigAction != null ||
                m_loadResourceNoSigAction != null ||
                m_loadResourceWithSigAction != null)
            {
                ThrowLoadInProgressException();
            }
        }

        private void CheckForExistingAsyncInvokeOperation()
        {
            if (m_invokeNoDataFunc != null ||
                m_invokeWithDataFunc != null)
            {
                ThrowInvokeInProgressException();
            }
        }

        //Lock should be held on m_lockObj before calling this
        private void CheckForNonNotLoadedProject()
        {
            // Unloading counts as loaded, so no new load can start until the service unload has
            // finished and the state is NotLoaded.
            if (ProjectLoaded || m_loadState == ProjectLoadState.Unloading)
            {
                ThrowAlreadyLoadedException();
            }
            else if (m_loadState == ProjectLoadState.Loading)
            {
                ThrowLoadInProgressException();
            }
        }

        /// <summary>
        /// Unlike CheckForNonNotLoadedProject, this takes no lock; it reads the state once through
        /// ProjectLoaded.
        /// </summary>
        private void CheckForNotLoadedProject()
        {
            if (!ProjectLoaded)
            {
                ThrowNotLoadedException();
            }
        }

        private void ThrowLoadInProgressException()
        {
            throw new InvalidOperationException("A project is already in the process of being loaded.");
        }

        private void ThrowAlreadyLoadedException()
        {
            throw new InvalidOperationException(
                "A project is already loaded.  Only one project may be loaded at a time.  Unload it before attempting to load another project.");
        }

        private void ThrowNotLoadedException()
        {
            throw new InvalidOperationException("No project has been loaded.");
        }

        private void ThrowInvokeInProgressException()
        {
            throw new InvalidOperationException("A project invocation is already in progress.  Wait for it to end before re-invoking.");
        }

        public void Load(string filePath, string signature)
        {
            Load(() => LoadFile(filePath, PerformDeserialisationCycle), signature);
        }

        public void Load(Assembly assembly, string resourceName, string signature)
        {
            Load(() => LoadResource(assembly, resourceName, PerformDeserialisationCycle), signature);
        }

        /// <summary>
        /// Same sequence as the unsigned Load, except that the signature goes to the service's
        /// three-argument Load, called directly on s.
        /// </summary>
        private void Load(Func<byte[]> byteAcquirer, string signature)
        {
            lock (m_lockObj)
            {
                CheckForNonNotLoadedProject();
                m_loadState = ProjectLoadState.Loading;
            }

            byte[] bytes;

            try
            {
                bytes = byteAcquirer();
            }
            catch
            {
                m_loadState = ProjectLoadState.NotLoaded;
                throw;
            }

            PerformServiceAction(s =>
                                     {
                                         try
                                         {
                                             s.Load(ClientMode.Interactive, bytes, signature);
                                             m_loadState = ProjectLoadState.Loaded;
                                         }
                                         catch
                                         {
                                             m_loadState = ProjectLoadState.NotLoaded;
                                             throw;
                                         }
                                     });
        }

        public IAsyncResult BeginLoad(string filePath, string signature, AsyncCallback userCallback, object stateObject)
        {
            lock (m_lockObj)
            {
                CheckForExistingAsyncLoadOperation();

                // Load resolves to Load(string, string) here because of the two-string delegate
                // type.
                m_loadFileWithSigAction = Load;
                return m_loadFileWithSigAction.BeginInvoke(filePath, signature, userCallback, stateObject);
            }
        }

        public IAsyncResult BeginLoad(Assembly assembly, string resourceName, string signature, AsyncCallback userCallback, object stateObject)
        {
            lock (m_lockObj)
            {
                CheckForExistingAsyncLoadOperation();

                m_loadResourceWithSigAction = Load;
                return m_loadResourceWithSigAction.BeginInvoke(assembly, resourceName, signature, userCallback, stateObject);
            }
        }

        /// <summary>
        /// The four slots are copied and cleared under the lock, and EndInvoke runs outside it, so
        /// a long wait does not block other members. The slots are already cleared if the load
        /// throws, which means a new BeginLoad is allowed afterwards. The result passed in must
        /// come from the BeginLoad that stored the delegate.
        /// </summary>
        public void EndLoad(IAsyncResult result)
        {
            Action<string> loadFileNoSigAction;
            Action<string, string> loadFileWithSigAction;
            Action<Assembly, string> loadResourceNoSigAction;
            Action<Assembly, string, string> loadResourceWithSigAction;

            lock (m_lockObj)
            {
                loadFileNoSigAction = m_loadFileNoSigAction;
                loadFileWithSigAction = m_loadFileWithSigAction;
                loadResourceNoSigAction = m_loadResourceNoSigAction;
                loadResourceWithSigAction = m_loadResourceWithSigAction;

                if (loadFileNoSigAction == null &&
                    loadFileWithSigAction == null &&
                    loadResourceNoSigAction == null &&
                    loadResourceWithSigAction == null)
                {
                    throw new InvalidOperationException("No project is currently being loaded.");
                }

                NullifyAsyncLoadFuncs();
            }

            if (loadFileNoSigAction != null)
            {
                loadFileNoSigAction.EndInvoke(result);
            }
            else if (loadFileWithSigAction != null)
            {
                loadFileWithSigAction.EndInvoke(result);
            }
            else if (loadResourceNoSigAction != null)
            {
                loadResourceNoSigAction.EndInvoke(result);
            }
            else
            {
                loadResourceWithSigAction.EndInvoke(result);
            }
        }

        private void NullifyAsyncLoadFuncs()
        {
            m_loadFileNoSigAction = null;
            m_loadFileWithSigAction = null;
            m_loadResourceNoSigAction = null;
            m_loadResourceWithSigAction = null;
        }

        /// <summary>
        /// Throws while another synchronous invocation on this instance still holds a handle; it
        /// also clears any stale fault and creates the event unsignalled.
        /// </summary>
        private void CreateWaitHandle()
        {
            lock (m_lockObj)
            {
                if (m_mre != null) ThrowInvokeInProgressException();
                m_exception = null;
                m_mre = new ManualResetEvent(false);
            }
        }

        /// <summary>
        /// With a timeout set, an expired wait unloads the project, then waits again without a
        /// limit, then throws TimeoutException. Without a timeout it waits indefinitely. A stored
        /// channel fault is rethrown before any result is built.
        /// </summary>
        private IOperationResult ConcludeSynchronousOperation()
        {
            if (UseOperationTimeout)
            {
                var success = m_mre.WaitOne(OperationTimeout);
                if (!success)
                {
                    Unload();
                    // Unload does not set the handle itself, so this waits for output, a signal, a
                    // channel fault or a session end to release it.
                    m_mre.WaitOne();
                    throw new TimeoutException();
                }
            }
            else
            {
                m_mre.WaitOne();
            }

            CheckException();

            object projectData;
            IOperationResult result;
            lock (m_lockObj)
            {
                // The handle is disposed here and again in Invoke's finally; the second call sees
                // null, which the using block accepts.
                DisposeOfWaitHandle();
                projectData = m_projectData;
                m_projectData = null;
                // Status and errors come from the base class; the data is whatever the first
                // output callback stored, or null after a bare signal or a session end.
                result = new OperationResult(LastOperationStatus, ErrorsEncountered, projectData);
            }
            return result;
        }

        private void CheckException()
        {
            // The field is read once into a local, so the value that is tested is the same one
            // that is thrown.
            var exc = m_exception;
            if (exc != null)
            {
                throw exc;
            }
        }

        private void DisposeOfWaitHandle()
        {
            // A using block on a null reference does nothing, so disposing is harmless when no
            // handle exists.
            using (m_mre) { }
            m_mre = null;
        }

        /// <summary>
        /// Order matters: it checks that a project is loaded, creates the handle, clears the output
        /// flag, sends the call, and then waits.
        /// </summary>
        public IOperationResult Invoke()
        {
            CheckForNotLoadedProject();
            CreateWaitHandle();

            try
            {
                // The flag is cleared before the service call so that the first output arriving
                // after the call is recorded and releases the wait.
                m_outputReceived = false;
                // The reply is not taken from this call; the result arrives through OnDataReceived
                // or OnSignalReceived, which set the handle.
                PerformServiceAction(s => s.Invoke());

                return ConcludeSynchronousOperation();
            }
            finally
            {
                lock (m_lockObj)
                {
                    DisposeOfWaitHandle();
                }
            }
        }

        /// <summary>
        /// The async slots only prevent overlapping BeginInvoke calls; a synchronous Invoke running
        /// at the same time is stopped instead by CreateWaitHandle on the worker thread.
        /// </summary>
        public IAsyncResult BeginInvoke(AsyncCallback userCallback, object stateObject)
        {
            lock (m_lockObj)
            {
                CheckForExistingAsyncInvokeOperation();

                m_invokeNoDataFunc = Invoke;
                return m_invokeNoDataFunc.BeginInvoke(userCallback, stateObject);
            }
        }

        public IOperationResult Invoke(object data)
        {
            CheckForNotLoadedProject();
            CreateWaitHandle();

            try
            {
                // Input is serialised before the service call; a serialisation failure still
                // reaches the finally that disposes the handle.
                var inputDataBytes = Serialise(data);

                m_outputReceived = false;
                PerformServiceAction(s => s.Invoke(inputDataBytes));

                return ConcludeSynchronousOperation();
            }
            finally
            {
                lock (m_lockObj)
                {
                    DisposeOfWaitHandle();
                }
            }
        }

        public IAsyncResult BeginInvoke(object data, AsyncCallback userCallback, object stateObject)
        {
            lock (m_lockObj)
            {
                CheckForExistingAsyncInvokeOperation();

                // Invoke resolves to Invoke(object) because the delegate type is Func<object,
                // IOperationResult>.
                m_invokeWithDataFunc = Invoke;
                return m_invokeWithDataFunc.BeginInvoke(data, userCallback, stateObject);
            }
        }

        /// <summary>
        /// Same pattern as EndLoad: the slots are copied and cleared under the lock, then EndInvoke
        /// runs outside it, and the invocation's exceptions and result are passed on to the caller.
        /// </summary>
        public IOperationResult EndInvoke(IAsyncResult result)
        {
            Func<IOperationResult> invokeNoDataFunc;
            Func<object, IOperationResult> invokeWithDataFunc;
            IOperationResult operationResult;

            lock (m_lockObj)
            {
                invokeNoDataFunc = m_invokeNoDataFunc;
                invokeWithDataFunc = m_invokeWithDataFunc;

                if (invokeNoDataFunc == null &&
                    invokeWithDataFunc == null)
                {
                    throw new InvalidOperationException("No project invocation is currently in progress.");
                }

                NullifyAsyncInvokeFuncs();
            }

            if (invokeNoDataFunc != null)
            {
                operationResult = invokeNoDataFunc.EndInvoke(result);
            }
            else
            {
                operationResult = invokeWithDataFunc.EndInvoke(result);
            }

            return operationResult;
        }

        private void NullifyAsyncInvokeFuncs()
        {
            m_invokeNoDataFunc = null;
            m_invokeWithDataFunc = null;
        }

        /// <summary>
        /// Does nothing unless the state is Loaded, so a call with nothing loaded, or during
        /// Loading, returns at once. Service errors are swallowed and the state ends as NotLoaded
        /// either way, so Dispose and the timeout path do not fail because of the service unload.
        /// </summary>
        public void Unload()
        {
            bool unloading = false;
            lock (m_lockObj)
            {
                if (ProjectLoaded)
                {
                    m_loadState = ProjectLoadState.Unloading;
                    unloading = true;
                }
            }
            if (unloading)
            {
                PerformServiceAction(s =>
                                         {
                                             try
                                             {
                                                 ((ILoaderService)s).Unload();
                                             }
                                             catch
                                             {
                                             }
                                             // Reset whether or not the service unload succeeded.
                                             m_loadState = ProjectLoadState.NotLoaded;
                                         });
            }
        }

        /// <summary>
        /// A signal carries no data, so the waiting invocation receives null project data.
        /// </summary>
        protected override void OnSignalReceived()
        {
            base.OnSignalReceived();

            SetDataAndSignalWaitHandle(null);
        }

        protected override void OnDataReceived(object obj)
        {
            base.OnDataReceived(obj);

            SetDataAndSignalWaitHandle(obj);
        }

        /// <summary>
        /// Double-checked: once output is recorded, the volatile read skips the lock, and the
        /// second check under the lock lets only the first of several concurrent callbacks store
        /// its data. Output is still stored and the flag set when no invocation is waiting.
        /// </summary>
        private void SetDataAndSignalWaitHandle(object obj)
        {
            if (!m_outputReceived)
            {
                lock (m_lockObj)
                {
                    if (!m_outputReceived)
                    {
                        m_outputReceived = true;
                        m_projectData = obj;
                        SignalWaitHandle();
                    }
                }
            }
        }

        //Lock should be held on m_lockObj before calling this method
        private void SignalWaitHandle()
        {
            // Null when no synchronous invocation is waiting, in which case nothing is signalled.
            if (m_mre != null)
            {
                m_mre.Set();
            }
        }

        /// <summary>
        /// A fault is recorded only while an invocation waits; it reaches the caller through
        /// CheckException.
        /// </summary>
        protected override void ChannelFaulted()
        {
            lock (m_lockObj)
            {
                if (m_mre != null)
                {
                    m_exception = new ApplicationException("The communication channel to the service host has faulted.");
                    m_mre.Set();
                }
            }
        }

        /// <summary>
        /// Releases any waiter with no exception and no new data, and resets the state to NotLoaded
        /// so that a new project can be loaded.
        /// </summary>
        protected override void SessionEnded(SessionEndReason reason)
        {
            base.SessionEnded(reason);
            lock (m_lockObj)
            {
                if (m_mre != null)
                {
                    m_mre.Set();
                }
                m_loadState = ProjectLoadState.NotLoaded;
            }
        }

        /// <summary>
        /// Loading and Unloading both report false, so Invoke throws "not loaded" during either
        /// transition.
        /// </summary>
        public bool ProjectLoaded
        {
            get { return m_loadState == ProjectLoadState.Loaded; }
        }

        /// <summary>
        /// Only a managed dispose unloads the project, and it does so before base.Dispose runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Unload();
            }
            base.Dispose(disposing);
        }

        #region IRepeatedInvocationAdapter Members

        /// <summary>
        /// Each explicit member forwards to its public overload; WithData and WithSignature pick
        /// the overload, and both End invoke variants share EndInvoke, which selects the stored
        /// delegate.
        /// </summary>
        IAsyncResult IRepeatedInvocationAdapter.BeginInvoke(AsyncCallback userCallback, object stateObject)
        {
            return BeginInvoke(userCallback, stateObject);
        }

        IAsyncResult IRepeatedInvocationAdapter.BeginInvokeWithData(object data, AsyncCallback userCallback, object stateObject)
        {
            return BeginInvoke(data, userCallback, stateObject);
        }

        IAsyncResult IRepeatedInvocationAdapter.BeginLoad(string filePath, AsyncCallback userCallback, object stateObject)
        {
            return BeginLoad(filePath, userCallback, stateObject);
        }

        IAsyncResult IRepeatedInvocationAdapter.BeginLoadWithSignature(string filePath, string signature, AsyncCallback userCallback,
                                                                       object stateObject)
        {
            return BeginLoad(filePath, signature, userCallback, stateObject);
        }

        IOperationResult IRepeatedInvocationAdapter.EndInvoke(IAsyncResult result)
        {
            return EndInvoke(result);
        }

        IOperationResult IRepeatedInvocationAdapter.EndInvokeWithData(IAsyncResult result)
        {
            return EndInvoke(result);
        }

        void IRepeatedInvocationAdapter.EndLoad(IAsyncResult result)
        {
            EndLoad(result);
        }

        void IRepeatedInvocationAdapter.EndLoadWithSignature(IAsyncResult result)
        {
            EndLoad(result);
        }

        /// <summary>
        /// Maps to the no-data Invoke, whose result holds signal data or the first data received.
        /// </summary>
        IOperationResult IRepeatedInvocationAdapter.InvokeWithSignal()
        {
            return Invoke();
        }

        IOperationResult IRepeatedInvocationAdapter.InvokeWithData(object data)
        {
            return Invoke(data);
        }

        void IRepeatedInvocationAdapter.Load(string filePath)
        {
            Load(filePath);
        }

        void IRepeatedInvocationAdapter.LoadWithSignature(string filePath, string signature)
        {
            Load(filePath, signature);
        }

        void IRepeatedInvocationAdapter.Unload()
        {
            Unload();
        }

        #endregion
    }

    //IAsyncResult extension to enable matching out of order invocations back to each caller
    internal sealed class KeyedAsyncResult : IKeyedAsyncResult
    {
        public KeyedAsyncResult(IAsyncResult result, int id)
        {
            Result = result;
            Id = id;
        }

        /// <summary>
        /// Both values are set only in the constructor.
        /// </summary>
        public IAsyncResult Result { get; private set; }
        public int Id { get; private set; }
    }
}
