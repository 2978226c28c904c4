using System;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.ServiceModel;
using System.Configuration;
using System.ServiceModel.Configuration;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.Events;
using Microsoft.Win32;


namespace DALLETRA.FrameworkAdapter
{
	/// <summary>
	/// This class manages a single instance of a service host process,
	/// identified by a process ID (PID).  Configuration of service endpoints
	/// (including their addresses), bounding to our service contract interfaces,
	/// and initial assignment to a Transform Service for use by the workflow designer
	/// for communication between this process and the service host process are all
	/// handled here.
	/// </summary>
    internal sealed class ServiceHostProcessManager : IDisposable
	{
        private static readonly string s_basicProjectTypeName;
        private static readonly string s_fullProjectTypeName;
        private static readonly string s_fullProjectStatusTypeName;
        private static readonly string s_bindingConfigName;
        private static readonly Type s_bindingType;
        private static readonly string s_hostExecutableName;
        private static string s_hostAppPath;

        private Process m_hostProcess;
        private Guid? m_clientId;
        private int? m_processId;
        private bool m_closed;
        private bool m_processAvailable;
        private readonly string m_basicProjectServiceAddress = CreateUri();
        private readonly string m_fullProjectServiceAddress = CreateUri();
        private readonly string m_fullProjectStatusServiceAddress = CreateUri();

        static ServiceHostProcessManager()
        {
            s_basicProjectTypeName =
                typeof(IBasicProjectService).FullName;
            s_fullProjectTypeName =
                typeof(IFullProjectService).FullName;
            s_fullProjectStatusTypeName =
                typeof(IFullProjectStatusService).FullName;
            s_hostExecutableName = "DALLETRA.RuntimeServer.exe";
            s_bindingConfigName =
                ConfigurationManager.AppSettings["TransformHostBindingConfigName"];
            // BindingConfigurationName reads s_bindingConfigName, so the previous line must run
            // first. The CreateUri call below needs s_bindingType already set.
            s_bindingType = BindingHelper.GetBindingType(BindingConfigurationName);
            // Each instance creates its own addresses; this call only checks the binding. An
            // unsupported binding makes CreateUri throw, which surfaces as a
            // TypeInitializationException.
            CreateUri();
            SetHostAppPath();
        }

        private static void SetHostAppPath()
        {
            // An application setting takes precedence over the discovered install path.
            s_hostAppPath =
                ConfigurationManager.AppSettings["RuntimeServerAppPath"] ??
                GetPathToCodebase();
        }

		public static string GetPathToCodebase()
		{
			// Lookup order: registry install directory (current user, then machine), then the
			// entry assembly's folder, then this assembly's folder. The entry assembly is null
			// when the code is hosted from unmanaged code.
			return GetInstallDirectoryPath() ??
				(Path.GetDirectoryName(GetAssemblyLocation(Assembly.GetEntryAssembly())) ??
				Path.GetDirectoryName(GetAssemblyLocation(typeof(ServiceHostProcessManager).Assembly)));
		}

        /// <summary>
        /// Gets the directory where the installer has been configured to install the product.
        /// </summary>
        private static string GetInstallDirectoryPath()
        {
            return GetInstallDirectoryPath("HKEY_CURRENT_USER") ??
                GetInstallDirectoryPath("HKEY_LOCAL_MACHINE");
        }

        private static string GetInstallDirectoryPath(string hive)
        {
            // Get the installed directory from the registry.
            return (string)Registry.GetValue(
                string.Format(@"{0}\SOFTWARE\ALMEDEX\Absyntax Framework", hive), "InstallDir", null);
        }

		private static string GetAssemblyLocation(Assembly assembly)
		{
			if (assembly != null)
				return assembly.Location;
			return null;
		}

        /// <summary>
        /// Create a new URI to assign to a transform service on the host process.
        /// </summary>
        /// <remarks>
        /// On a given user's machine, it is ok to always use the same URI for NetNamedPipeBindings.
        /// On the other hand, different URIs are needed on the same machine for NetTcpBindings.
        /// When using static URIs on a single machine with two processes using different users,
        /// the second (non-initiating) user will fail with an exception indicating that a different
        /// service is trying to use the already-open port.
        /// </remarks>
        internal static string CreateUri()
        {
            Guid id = Guid.NewGuid();
            if (s_bindingType == typeof(NetNamedPipeBinding))
                return string.Format("net.pipe://localhost/Controller/{0}", id);
            if (s_bindingType == typeof(NetTcpBinding))
                return string.Format("net.tcp://localhost:8000/Controller/{0}", id);
            throw new NotImplementedException(
                "The type of binding defined in configuration by settings keyed under the application-" +
                "setting value for 'TransformHostBindingConfigName' " +
                "either could not be determined or is not allowed.");
        }

        private object m_lock = new object();

        /// <summary>
        /// Empty public constructor to allow for instantiation of the manager.
        /// </summary>
		public ServiceHostProcessManager()
        {
        }

        /// <summary>
        /// Open the service host process and assign service types to it.
        /// The process may also begin executing the assigned services.
        /// </summary>
        public void Open(Guid? clientId = null)
        {
            CheckDisposed();
            bool success = true;
            lock (m_lock)
            {
                try
                {
                    if (m_hostProcess == null)
                    {
                        m_closed = false;
                        m_clientId = clientId;
                        // Create the process and assigned process ID.
                        m_hostProcess = CreateProcess(clientId);
                        m_hostProcess.Start();
                        m_processId = m_hostProcess.Id;
                    }
                }
                catch
                {
                    success = false;
                    this.KillProcess();
                }
            }
            // Raised outside the lock so event handlers do not run while m_lock is held. A
            // repeated Open with a live process leaves it running and reports it as available.
            ProcessAvailable = success;
        }

        internal string HostAppPathOverride { get; set; }

        private string HostAppPath
        {
            // A per-instance override wins over the shared path.
            get { return HostAppPathOverride ?? s_hostAppPath; }
        }

        private Process CreateProcess(Guid? clientId)
        {
            Process process = new Process();
            ProcessStartInfo startInfo = new ProcessStartInfo(
				Path.Combine(HostAppPath, s_hostExecutableName),
                GetProcessArgs(clientId));
            startInfo.WorkingDirectory = HostAppPath;
            startInfo.UseShellExecute = false;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            startInfo.CreateNoWindow = true;
            startInfo.ErrorDialog = true;
            startInfo.LoadUserProfile = true;
            process.StartInfo = startInfo;
            // Without this, Exited is never raised and the host is not restarted.
            process.EnableRaisingEvents = true;
            process.Exited += Process_Exited;
            return process;
        }

        private string GetProcessArgs(Guid? clientId)
        {
			string clientIdArg = null;
			if (clientId.HasValue)
				clientIdArg = string.Format("/clid={0} ", clientId.Value.ToString("N"));
			// Example with a client ID: "/clid=<32 hex digits> <basic address> <binding name>
			// <basic contract type> <full address> <binding name> <full contract type> <status
			// address> <binding name> <status contract type>". Each service is a triple of
			// address, binding configuration name and contract type name. A null clientIdArg
			// formats as empty, so the arguments then start at the basic address.
			return string.Format("{0}{1} {2} {3} {4} {2} {5} {6} {2} {7}",
				clientIdArg,
				this.BasicProjectServiceAddress, BindingConfigurationName,
				s_basicProjectTypeName,
				this.FullProjectServiceAddress,
				s_fullProjectTypeName,
				this.FullProjectStatusServiceAddress,
				s_fullProjectStatusTypeName);
        }

		/// <summary>
		/// The identifier of the process or null if the process has not been started.
		/// </summary>
		internal int? ProcessId
		{
			get { return m_processId; }
		}

        /// <summary>
        /// When the process exits, its assigned services are gone.
        /// A new process can be spun off to replace it.
        /// </summary>
        private void Process_Exited(object sender, EventArgs e)
        {
            ProcessAvailable = false;
            // Availability is cleared before taking the lock. Open re-enters m_lock on this
            // thread, which Monitor allows, and restarts the host unless Close or a failed Open
            // has set m_closed.
            lock (m_lock)
            {
				m_hostProcess = null;
				m_processId = null;
				if (!m_closed)
                    Open(m_clientId);
            }
        }

		/// <summary>
		/// Close down and clean-up resources used by the process.
		/// </summary>
        public void Close()
        {
            // Listeners learn of unavailability before the process is killed.
            ProcessAvailable = false;
            lock (m_lock)
            {
                KillProcess();
            }
        }

        private void KillProcess()
        {
            Process hostProcess = m_hostProcess;
            if (hostProcess != null)
            {
                // This must be set before killing, so the Exited handler raised by the kill does
                // not start a replacement process.
                m_closed = true;
                KillProcess(hostProcess);
                m_hostProcess = null;
                m_processId = null;
            }
        }

        private static void KillProcess(int id)
        {
            Process process;
            try
            {
                process = Process.GetProcessById(id);
            }
            catch (ArgumentException)
            {
                process = null;
            }
            KillProcess(process);
        }

        private static void KillProcess(Process process)
        {
            if (process == null)
                return;
            try
            {
                if (!process.HasExited)
                    process.Kill();
            }
            catch
            {
            }
            process.Close();
        }

        public bool ProcessAvailable
        {
            get { return m_processAvailable; }
            private set
            {
                // The event is raised only on an actual change.
                if (m_processAvailable != value)
                {
                    m_processAvailable = value;
                    this.OnProcessAvailabilityChanged(value);
                }
            }
        }
		public event EventHandler<EventArgs<bool>> ProcessAvailabilityChanged;
        private void OnProcessAvailabilityChanged(bool available)
        {
			// Copied to a local so an unsubscribe between the check and the call cannot leave a
			// null delegate.
			var h = ProcessAvailabilityChanged;
			if (h != null)
				h(this, new EventArgs<bool>(available));
        }

        public string BasicProjectServiceAddress
        {
            get { return m_basicProjectServiceAddress; }
        }

        public string FullProjectServiceAddress
        {
            get { return m_fullProjectServiceAddress; }
        }

        public string FullProjectStatusServiceAddress
        {
            get { return m_fullProjectStatusServiceAddress; }
        }

		public static string BindingConfigurationName
		{
            get { return s_bindingConfigName ?? BindingHelper.DefaultBinding; }
		}

        #region IDisposable methods
        public void Dispose()
        {
            this.Dispose(true);
            this.Disposed = true;
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }
            else if (m_processId.HasValue)
            {
                // The finalizer path uses only the stored PID, because the managed Process object
                // may already have been finalized.
                KillProcess(m_processId.Value);
            }
        }

        public bool Disposed { get; private set; }
        private void CheckDisposed()
        {
            if (this.Disposed)
                throw new ObjectDisposedException(null);
        }
        #endregion

        ~ServiceHostProcessManager()
        {
            Dispose(false);
        }
    }
}
