using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using DALLETRA.LicenceFacilitator;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.ServiceTypes;

namespace DALLETRA.FrameworkAdapter
{
	/// <summary>
	/// Defines core behaviour for runtimes. Essentially in place to wrap the complexities of handling
	/// the generic formatter associated with serialisation.
	/// </summary>
	public abstract class RuntimeCore
	{
		/// <summary>
		/// The extensions supported by assemblies.
		/// </summary>
		private static readonly string[] s_extensions = new string[] { "dll", "exe" };

		private ILicenceDataCache m_cache;

		/// <summary>
		/// Lock to be used when a licence must be obtained.
		/// </summary>
		private object m_lockObj = new object();

		private volatile bool m_gotLicence;
		private ILicence m_licence;
		private Guid? m_clientId;

		private IGenericFormatter m_remotingFormatter;
		private IGenericFormatter m_persistenceFormatter;

		/// <summary>
		/// The pinging interval in seconds.
		/// </summary>
		private short m_pingIntervalSeconds = 10;

		/// <summary>
		/// The operation timeout in milliseconds.
		/// </summary>
		private int m_operationTimeout = 10000;

		/// <summary>
		/// Creates a new instance of the RuntimeCore class.
		/// </summary>
		protected RuntimeCore()
		{
			//Hook the assembly resolution event to deal with assemblies that may not be loaded
			//into the app domain.
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
			// Auto-property, so the documented default of true has to be set here.
			UseOperationTimeout = true;
			// Both formatters are built once per instance and differ only in streaming context:
			// Remoting for transfer, File for persisted data.
			CreateFormatters();
		}

		/// <summary>
		/// Responds to a failure to resolve an assembly.
		/// </summary>
		/// <param name="sender">The event source.</param>
		/// <param name="args">The event data.</param>
		/// <returns>The assembly if resolved, otherwise null.</returns>
		private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			string pathToCodebase = ServiceHostProcessManager.GetPathToCodebase();
			string addInDir = ControllerFacade.AddInSubFolderName;
			string addInPath = Path.Combine(pathToCodebase, addInDir);

			Assembly result = null;
			try
			{
				//See whether the assembly can be found in the add-in folder.
				string assyName = args.Name;
				int commaIndex = assyName.IndexOf(',');
				if (commaIndex >= 0)
				{
					string sansAssyName = assyName.Substring(0, commaIndex);
					foreach (string ext in s_extensions)
					{
						string path = string.Format("{0}{1}{2}.{3}", addInPath, Path.DirectorySeparatorChar,
							sansAssyName, ext);
						// The first existing file wins, so a dll shadows an exe of the same name.
						// Load failures fall through to the catch and leave the result null.
						result = File.Exists(path) ? Assembly.LoadFrom(path) : null;
						if (result != null)
							break;
					}
				}
			}
			catch
			{ }
			return result;
		}

		/// <summary>
		/// Gets the cache used to store the licence.
		/// </summary>
		/// <internal/>
		internal ILicenceDataCache Cache
		{
			// Created lazily on first use. A cache assigned after the licence has been fetched has
			// no effect, because GetLicence never refetches.
			get { return m_cache ?? (m_cache = new LicenceDataCache()); }
			set { m_cache = value; } //Used just by unit tests.
		}

		/// <summary>
		/// Gets the licence used by the runtime to execute.
		/// </summary>
		/// <returns>An instance of the licence.</returns>
		private ILicence GetLicence()
		{
			//Employ a standard double-lock idiom to fetch the licence.
			if (!m_gotLicence)
			{
				// If SetLicence throws, m_gotLicence stays false, so the next call retries the
				// fetch. The flag is set only after m_licence is assigned, so lock-free readers
				// that see true also see the licence.
				lock (m_lockObj)
				{
					if (!m_gotLicence)
					{
						SetLicence();
						m_gotLicence = true;
					}
				}
			}
			return m_licence;
		}

		/// <summary>
		/// Sets the licence.
		/// </summary>
		private void SetLicence()
		{
			//Create the licence from the cache and subscribe to any events raised by the ILicence
			//object.
			ILicenceDataCache cache = Cache;
			m_licence = cache.CreateLicence();
			// A null licence is still cached as fetched, so CheckLicence keeps throwing and the
			// cache is not asked again for this instance.
			if (m_licence != null)
				m_licence.Invalidated += Licence_Invalidated;
		}

		/// <summary>
		/// Responds to the event that signifies that the licence is no longer valid. Attempts to 
		/// send a call-back to any client.
		/// </summary>
		/// <param name="sender">The event data.</param>
		/// <param name="e">The event data.</param>
		private void Licence_Invalidated(object sender, EventArgs e)
		{
			OnLicenceInvalidated();
		}

		/// <summary>
		/// When overridden in a derived class, responds to the occurence of the licence being 
		/// invalidated due to a change in status. Provides an opportunity for a dervied class to 
		/// call back.
		/// </summary>
		protected abstract void OnLicenceInvalidated();

		/// <summary>
		/// Checks the licence for validity.
		/// </summary>
		protected void CheckLicence()
		{
			//First, get the licence data from the cache.
			ILicence licence = GetLicence();

			//Ensure the transformation fabric has a valid, non-expired licence before proceeding.
			if (licence == null || licence.IsInvalid || !LicenceSupportsRequiredBehaviour(licence))
				throw new LicenceException("A licence for executing Mirerix projects could not be found.");
		}

		/// <summary>
		/// Gets a value that indicates whether the licence supports the requited behaviour.
		/// </summary>
		/// <param name="licence">The licence.</param>
		/// <returns>True if the licence supports the behaviour, otherwise false.</returns>
		private bool LicenceSupportsRequiredBehaviour(ILicence licence)
		{
			LicenceOption requiredOption = RequiredLicenceOption;
			// Read once into a local so HasValue and Value see the same id. The id is checked on
			// every CheckLicence, so SetClientId works even after the licence was fetched.
			Guid? cid = m_clientId;
			// ThirdPartyExecution can never be granted directly. It passes only when the licence
			// supports it and lists the current client id. Any other option passes either directly
			// or through that same third-party route.
			return (requiredOption != LicenceOption.ThirdPartyExecution && licence.Supports(requiredOption)) ||
						 (
							 licence.Supports(LicenceOption.ThirdPartyExecution) && cid.HasValue &&
							 licence.ClientIds.Contains(cid.Value)
						 );
		}

		/// <summary>
		/// Sets the client identifier.
		/// </summary>
		/// <param name="clientId">The client identifier.</param>
		public void SetClientId(Guid clientId)
		{
			m_clientId = clientId;
		}

		/// <summary>
		/// Gets the client identifier.
		/// </summary>
		protected Guid? ClientId
		{
			get { return m_clientId; }
		}

		/// <summary>
		/// Gets the minimum licence type required for the implementor's execution types.
		/// </summary>
		/// <internal>
		/// Internal for unit testing purposes.
		/// </internal>
		internal virtual LicenceOption RequiredLicenceOption
		{
			get { return LicenceOption.BatchClientUsage; }
		}

		/// <summary>
		/// Creates the binary formatters.
		/// </summary>
		private void CreateFormatters()
		{
			CreateRemotingFormatter();
			CreatePersistenceFormatter();
		}

		/// <summary>
		/// Gets the remoting formatter.
		/// </summary>
		protected IGenericFormatter RemotingFormatter
		{
			get { return m_remotingFormatter; }
		}

		/// <summary>
		/// Creates the remoting formatter.
		/// </summary>
		private void CreateRemotingFormatter()
		{
			m_remotingFormatter = new GenericNormalisingBinaryFormatter
			{
				Context = new StreamingContext(StreamingContextStates.Remoting),
				SurrogateSelector = new CrossPlatformSurrogateSelector()
			};
		}

		/// <summary>
		/// Creates the persistence formatter.
		/// </summary>
		private void CreatePersistenceFormatter()
		{
			m_persistenceFormatter = new GenericNormalisingBinaryFormatter
			{
				Context = new StreamingContext(StreamingContextStates.File),
				SurrogateSelector = new CrossPlatformSurrogateSelector()
			};
		}

		/// <summary>
		/// Gets or sets the <see cref="TextWriter"/> to which the worker will write messages.
		/// </summary>
		public TextWriter Log { get; set; }

		/// <summary>
		/// Performs an operation on the log, but only if the log has been set.
		/// </summary>
		/// <param name="action">The action.</param>
		protected void PerformLogOperation(Action<TextWriter> action)
		{
			// Log is copied to a local so a concurrent reset to null between the check and the
			// call cannot cause a null dereference.
			TextWriter log = Log;
			if (log != null)
				action(log);
		}

		protected virtual void OnWrite(string value)
		{
			PerformLogOperation(tw => tw.Write(value));
		}

		/// <summary>
		/// Writes the specified message to the writer seting the Log property.
		/// </summary>
		/// <param name="value">The message.</param>
		protected void WriteLine(string value)
		{
			// Goes through the virtual OnWrite so overrides receive the newline-terminated text.
			OnWrite(string.Format("{0}{1}", value, Environment.NewLine));
		}

		/// <summary>
		/// Gets or sets the pinging interval in seconds. Defaults to 10.
		/// </summary>
		public short PingIntervalSeconds
		{
			get { return m_pingIntervalSeconds; }
			set
			{
				// Zero and negative values are rejected; as a short the largest interval is 32767
				// seconds.
				if (value < 1)
					throw new ArgumentOutOfRangeException("value", "Must be greater than zero.");
				m_pingIntervalSeconds = value;
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether operation timeouts are to be used. Default is
		/// true. When true, it allows Mirerix WCF services respond within a given time period; 
		/// otherwise wait indefinitely.
		/// </summary>
		public bool UseOperationTimeout { get; set; }

		/// <summary>
		/// Gets or sets the operation timeout in milliseconds. Defaults to 10000, i.e. 10 seconds.
		/// </summary>
		/// <exception cref="ArgumentOutOfRangeException">
		/// Parameter <paramref name="value"/> must be greater than zero.
		/// </exception>
		public int OperationTimeout
		{
			get { return m_operationTimeout; }
			set
			{
				// Zero and negative values are rejected; the upper bound is int.MaxValue
				// milliseconds.
				if (value < 1)
					throw new ArgumentOutOfRangeException("value", "Must be greater than zero.");
				m_operationTimeout = value;
			}
		}

		/// <summary>
		/// Loads a transformation project from a file.
		/// </summary>
		/// <typeparam name="T">The type of result.</typeparam>
		/// <param name="filePath">A string that is the path to the source file.</param>
		/// <param name="converter">A Func that accepts the file bytes and converts to a type.</param>
		/// <returns>The converted result.</returns>
		protected T LoadFile<T>(string filePath, Func<byte[], T> converter)
		{
			byte[] bytes = File.ReadAllBytes(filePath);
			return converter(bytes);
		}

		/// <summary>
		/// Loads a transformation from an embedded resource within the given assembly.
		/// </summary>
		/// <typeparam name="T">The type of result.</typeparam>
		/// <param name="assembly">The assembly.</param>
		/// <param name="resourceName">Name of the resource.</param>
		/// <param name="converter">A Func that accepts the resource bytes and  converts to a type.</param>
		/// <returns>The converted result.</returns>
		/// <exception cref="InvalidOperationException">
		/// An embedded resource named '{0}' could not be found in assembly '{1}'.
		/// </exception>
		protected T LoadResource<T>(Assembly assembly, string resourceName, Func<byte[], T> converter)
		{
			string assemblyName = assembly.GetName().Name;
			// Manifest names are prefixed with the assembly's simple name, e.g. "MyAssy" and
			// "Project.bin" give "MyAssy.Project.bin".
			using (Stream rsrc = assembly.GetManifestResourceStream(string.Format("{0}.{1}", assemblyName, resourceName)))
			{
				if (rsrc == null)
					throw new InvalidOperationException(string.Format(
						"An embedded resource named '{0}' could not be found in assembly '{1}'.", resourceName, assemblyName));
				var bytes = new byte[rsrc.Length];
				rsrc.Read(bytes, 0, bytes.Length);
				return converter(bytes);
			}
		}

		/// <summary>
		/// Loads the project as serialised bytes.
		/// </summary>
		/// <param name="project">The project.</param>
		/// <returns>The bytes.</returns>
		protected byte[] LoadProject(IProject project)
		{
			// Projects are always sent with the remoting formatter, matching the output of
			// PerformDeserialisationCycle.
			return SerializationUtil.SerializeToBytes(project, m_remotingFormatter);
		}

		/// <summary>
		/// Performs a deserialisation cycle on the source bytes that are expected to represent a type
		/// serialised using the normalising binary formatter.
		/// </summary>
		/// <param name="bytes">The bytes.</param>
		/// <returns>The bytes serialised to the unformatted context.</returns>
		/// <exception cref="ArgumentException">The byte source could not be deserialised.</exception>
		protected byte[] PerformDeserialisationCycle(byte[] bytes)
		{
			object invoker;
			try
			{
				// Bytes are tried first with the normalising persistence formatter, then with a
				// plain binary formatter in File context. Whichever succeeds, the object is
				// re-serialised with the remoting formatter. If both fail, the caller gets an
				// ArgumentException that does not carry either inner exception.
				invoker = SerializationUtil.DeserializeFromBytes<object>(bytes, m_persistenceFormatter);
			}
			catch
			{
				//In case an exception occurs when deserialising project XML, then it means the project has been
				//saved as its data as opposed to its xml representation. It should be okay to just
				//deserialise using the standard formatter normally associated with saving.
				try
				{
					invoker = SerializationUtil.DeserializeFromBytes<object>(bytes, CreateBinaryFormatter(new StreamingContext(StreamingContextStates.File)));
				}
				catch
				{
					throw new ArgumentException(@"The byte source could not be deserialised.");
				}
			}
			return SerializationUtil.SerializeToBytes(invoker, m_remotingFormatter);
		}

		/// <summary>
		/// Creates a new instance of the binary formatter used for serialisation.
		/// </summary>
		/// <param name="context">The streaming context.</param>
		/// <returns>A GenericBinaryFormatter instance.</returns>
		protected static GenericBinaryFormatter CreateBinaryFormatter(StreamingContext context)
		{
			return new GenericBinaryFormatter { Context = context };
		}
	}
}
