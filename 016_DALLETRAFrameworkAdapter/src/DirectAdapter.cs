using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;
using DALLETRA.Common;
using DALLETRA.Common.Wcf;
using DALLETRA.Events;
using DALLETRA.LicenceFacilitator;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.TransformFramework.ServiceTypes;

namespace DALLETRA.FrameworkAdapter
{
	/// <summary>
	/// Represents a direct, in-process execution adapter for a project.
	/// This class cannot be inherited.
	/// </summary>
	public sealed class DirectAdapter : RuntimeCore, IDisposable
	{

		internal sealed class CallbackRelayer : ICallbackRelayer, IErrorServiceCallback, IInterruptServiceCallback,
			IOutputServiceCallback, IStatusServiceCallback
		{

			public CallbackRelayer(DirectAdapter adapter) { m_adapter = adapter; }

			//======================================================================================

			public void OnError(Error error)
			{
				String text = ServiceCallbackHelper.GetErrorDescription(error);
				//  An error is unlikely to be sent during a blocking period,
				//  therefore its callback can be instantly relayed.
				m_adapter.OnWrite(text);
			}

			public ClientMode ClientMode { get { return ClientMode.ST; } }

			/// <summary>
			/// Interrupt and feature notifications are not relayed by this adapter; only errors and
			/// writes are forwarded.
			/// </summary>
			public void OnInterruptBlocked(String[] hierarchicalInterruptibleName, Int32 threadId) {}

			public void OnInterruptReleased(String[] hierarchicalInterruptibleName, Int32 threadId) {}

			public void OnEnabledChanged(String[] hierarchicalFeatureName, Boolean enabled) {}

			public void OnBusyChanged(String[] hierarchicalFeatureName, Boolean busy) {}

			public void OnLoadedChanged(String[] hierarchicalFeatureGroupName, Boolean loaded) {}

			public void OnWrite(String value) { m_adapter.OnWrite(value); }

			/// <summary>Relays an error of a worker thread as the service's controller does.</summary>
			public void Coordinator_ErrorThrown(Object sender, ErrorEventArgs e)
			{
				TransformException te = e.Exception;
				// The worker-thread exception is converted to an Error, so it is reported the same
				// way as an error from the service.
				OnError(new Error { TypeName = te.TypeName, SourceName = te.SourceName, Description = te.Description });
			}

			private DirectAdapter m_adapter;
		}

		#region Static stuff

		//  A static count whose sole purpose is to connect and disconnect
		//  the ThreadCoordinator singleton.
		private static int s_loadedProjectCount = 0;

		private static void IncrementLoadedProjectCount()
		{
			// The count is shared by every adapter in the process. The 0 to 1 step starts the
			// coordinator singleton and the 1 to 0 step stops it. For example, with two adapters
			// loaded the count is 2, and unloading one leaves 1, so the coordinator keeps running.
			// Interlocked keeps two adapters loading at once from both seeing 1.
			if(Interlocked.Increment(ref s_loadedProjectCount) == 1)
			{
				ThreadCoordinator.GetCoordinator().Start();
			}
		}

		private static void DecrementLoadedProjectCount()
		{
			// Every decrement must pair with exactly one increment from Attach. An extra decrement
			// would stop the coordinator while another adapter still uses it.
			if(Interlocked.Decrement(ref s_loadedProjectCount) == 0)
			{
				ThreadCoordinator.GetCoordinator().Stop();
			}
		}

		#endregion

		#region Construction

		/// <summary>
		/// Initialises an instance of the <see cref="DirectAdapter"/> class that can be used
		/// to adapt a project loaded into a direct adapter in-process environment.
		/// </summary>
		public DirectAdapter() {}

		/// <summary>Logs, then attempts to dispose of this instance.</summary>
		protected override void OnLicenceInvalidated()
		{
			WriteLine(TextResources.MessageBox_Text_InvalidLicence);
			// After this, every Load or Invoke throws ObjectDisposedException, and any loaded
			// project has been unloaded.
			Dispose();
		}

		#endregion

		#region Loading

		/// <summary>
		/// Reads the specified serialized project file, deserialises its contents and
		/// attaches it to the adapter.
		/// </summary>
		/// <param name="filePath">
		/// Path and filename of file to load.  This parameter must not be <b>null</b>.
		/// </param>
		/// <exception cref="FileNotFoundException">
		/// No file was found with the specified <paramref name="filePath"/>.
		/// </exception>
		/// <exception cref="FileLoadException">
		/// The project could not be loaded from the specified file.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// A project is already loaded or in the process of being loaded.
		/// </exception>
		/// <exception cref="ObjectDisposedException">The adapter has already been disposed.</exception>
		public void Load(String filePath)
		{
			Load(() => LoadFile(filePath, LoadProject));
		}

		/// <summary>
		/// Loads the serialized project embedded in the specified assembly, deserialises its contents and
		/// attaches it to the adapter.
		/// </summary>
		/// <param name="assembly">
		/// Assembly in which the serialized project is embedded.  This parameter must not be <b>null</b>.
		/// </param>
		/// <param name="resourceName">
		/// Name of serialized project resource.  This parameter must not be <b>null</b>.
		/// </param>
		/// <exception cref="FileNotFoundException">
		/// The specified resource was not found.
		/// </exception>
		/// <exception cref="FileLoadException">
		/// The project could not be loaded from the specified file.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// A project is already loaded or in the process of being loaded.
		/// </exception>
		/// <exception cref="ObjectDisposedException">The adapter has already been disposed.</exception>
		public void Load(Assembly assembly, String resourceName)
		{
			Load(() => LoadResource(assembly, resourceName, LoadProject));
		}

		/// <summary>
		/// Starts an asynchronous load of the serialized project stored in the specified file.
		/// </summary>
		/// <param name="filePath">
		/// Path and filename of file to load.  This parameter must not be <b>null</b>.
		/// </param>
		/// <param name="userCallback">
		/// Optional asynchronous callback, to be called when the loading is complete.
		/// </param>
		/// <param name="stateObject">
		/// A user-provided object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		/// An <see cref="IAsyncResult"/> that represents the asynchronous load, which could still be pending.
		/// </returns>
		/// <exception cref="FileNotFoundException">
		/// No file was found with the specified <paramref name="filePath"/>.
		/// </exception>
		/// <exception cref="FileLoadException">
		/// The project could not be loaded from the specified file.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// A project is already loaded or in the process of being loaded.
		/// </exception>
		/// <exception cref="ObjectDisposedException">The adapter has already been disposed.</exception>
		public IAsyncResult BeginLoad(String filePath, AsyncCallback userCallback, Object stateObject)
		{
			lock(m_lockObj)
			{
				CheckForExistingAsyncLoadOperation();
				m_loadFileAction = Load;
				// The delegate is kept so that EndLoad can call EndInvoke on the same instance.
				// The check above allows only one pending asynchronous load per adapter.
				return m_loadFileAction.BeginInvoke(filePath, userCallback, stateObject);
			}
		}

		/// <summary>
		/// Starts an asynchronous load of the serialized project stored in the specified assembly's resource.
		/// </summary>
		/// <param name="assembly">
		/// Assembly in which the serialized project is embedded.  This parameter must not be <b>null</b>.
		/// </param>
		/// <param name="resourceName">
		/// Name of serialized project resource.  This parameter must not be <b>null</b>.
		/// </param>
		/// <param name="userCallback">
		/// Optional asynchronous callback, to be called when the loading is complete.
		/// </param>
		/// <param name="stateObject">
		/// A user-provided object that distinguishes this particular asynchronous request from other requests.
		/// </param>
		/// <returns>
		/// An <see cref="IAsyncResult"/> that represents the asynchronous load, which could still be pending.
		/// </returns>
		/// <exception cref="FileNotFoundException">
		/// The specified resource was not found.
		/// </exception>
		/// <exception cref="FileLoadException">
		/// The project could not be loaded from the specified file.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// A project is already loaded or in the process of being loaded.
		/// </exception>
		/// <exception cref="ObjectDisposedException">The adapter has already been disposed.</exception>
		public IAsyncResult BeginLoad(Assembly assembly, String resourceName,
			AsyncCallback userCallback, Object stateObject)
		{
			lock(m_lockObj)
			{
				CheckForExistingAsyncLoadOperation();
				m_loadResourceAction = Load;
				return m_loadResourceAction.BeginInvoke(assembly, resourceName, userCallback, stateObject);
			}
		}

		private IProject LoadProject(Byte[] bytes)
		{
			try
			{
				// A project that fails with the remoting formatter is retried with a binary
				// formatter in a remoting streaming context. If both fail, the original exceptions
				// are dropped and only an ArgumentException is thrown.
				return SerializationUtil.DeserializeFromBytes<IProject>(bytes, RemotingFormatter);
			}
			catch
			{
				try
				{
					return SerializationUtil.DeserializeFromBytes<IProject>(bytes,
						CreateBinaryFormatter(new StreamingContext(StreamingContextStates.Remoting)));
				}
				catch
				{
					throw new ArgumentException(String.Format("The byte source could not be deserialised."));
				}
			}
		}

		/// <summary>Ends an asynchronous load operation started with a call to <see cref="BeginLoad"/>.</summary>
		/// <param name="result">An <see cref="IAsyncResult"/> that stores state information and any user-defined data for this asynchronous operation.  This parameter must not be <b>null</b>.</param>
		/// <exception cref="InvalidOperationException">No load operation is pending.</exception>
		/// <exception cref="FileNotFoundException">No file was found with the previously specified file path.</exception>
		/// <exception cref="ArgumentException">The previously specified file path is empty or consists only of white-space characters.</exception>
		/// <exception cref="ArgumentNullException">The file path was null.</exception>
		/// <exception cref="FileLoadException">
		/// The project could not be loaded from the specified file.
		/// <br/>-or-<br/>
		/// A project is already loaded or in the process of being loaded.
		/// </exception>
		/// <exception cref="ObjectDisposedException">The adapter has already been disposed.</exception>
		public void EndLoad(IAsyncResult result)
		{
			Action<String> loadFileAction;
			Action<Assembly, String> loadResourceAction;
			lock(m_lockObj)
			{
				loadFileAction = m_loadFileAction;
				loadResourceAction = m_loadResourceAction;
				if(loadFileAction == null && loadResourceAction == null)
				{
					throw new InvalidOperationException("No project is currently being loaded.");
				}
				// Both slots are cleared under the lock before EndInvoke, so a new BeginLoad can
				// start even if EndInvoke rethrows the exception raised by Load.
				NullifyAsyncLoadFuncs();
			}
			// BeginLoad sets only one of the two delegates, so exactly one is non-null here.
			if(loadFileAction != null)
			{
				loadFileAction.EndInvoke(result);
			}
			else
			{
				loadResourceAction.EndInvoke(result);
			}
		}

		private void NullifyAsyncLoadFuncs()
		{
			m_loadFileAction = null;
			m_loadResourceAction = null;
		}

		private void CheckForExistingAsyncLoadOperation()
		{
			//
			// No need to lock; calling function provides locking.
			//
			if(m_loadFileAction != null || m_loadResourceAction != null)
			{
				ThrowLoadInProgressException();
			}
		}

		private void Load(Func<IProject> projectAcquirer)
		{
			lock(m_lockObj)
			{
				CheckDisposed();
				CheckLicence();
				CheckForNonNotLoadedProject();
				m_loadState = ProjectLoadState.Loading;
			}
			// Acquiring and attaching run outside the lock, so a slow file or resource read does
			// not block other callers. The Loading state set above makes a concurrent Load throw
			// instead.
			try
			{
				Attach(projectAcquirer());
			}
			catch
			{
				//
				//  Attempts to load the project have failed.
				//
				m_loadState = ProjectLoadState.NotLoaded;
				throw;
			}
		}

		/// <summary>Readies the project for execution as the service's controller does, then adapts it.</summary>
		private void Attach(IProject project)
		{
			m_project = project;
			m_project.PrepareForExecution();
			m_project.Enabled = true;
			m_project.CallbackRelayer = m_callbackRelayer = new CallbackRelayer(this);
			// This handler on the coordinator singleton is removed in DiscardProject. Without that
			// removal, the singleton would keep the relayer and this adapter reachable and keep
			// writing to them.
			ThreadCoordinator.GetCoordinator().ErrorThrown += m_callbackRelayer.Coordinator_ErrorThrown;
			m_adapter = new ProjectAdapter(m_project);
			m_loadState = ProjectLoadState.Loaded;
			// The count is incremented only after every earlier step has succeeded. If any of them
			// throws, Load resets the state and the count stays unchanged.
			IncrementLoadedProjectCount();
		}

		/// <summary>
		/// Throws unless the state is NotLoaded. The states Loaded and Unloading count as already
		/// loaded, and Loading counts as a load in progress.
		/// </summary>
		private void CheckForNonNotLoadedProject()
		{
			//
			// No need to lock; calling function provides locking.
			//
			if(ProjectLoaded || m_loadState == ProjectLoadState.Unloading)
			{
				ThrowAlreadyLoadedException();
			}
			else
			{
				if(m_loadState == ProjectLoadState.Loading)
				{
					ThrowLoadInProgressException();
				}
			}
		}

		private void CheckForNotLoadedProject()
		{
			//
			// No need to lock; calling function provides locking.
			//
			if(!ProjectLoaded)
			{
				ThrowNotLoadedException();
			}
		}

		private void ThrowAlreadyLoadedException()
		{
			throw new InvalidOperationException(
				"A project is already loaded.  Only one project may be loaded at a time.  Unload it before attempting to load another project.");
		}

		private void ThrowLoadInProgressException()
		{
			throw new InvalidOperationException(
				"A project is already in the process of being loaded.");
		}

		private void ThrowNotLoadedException()
		{
			throw new InvalidOperationException(
				"No project has been loaded.");
		}

		private void ThrowInvokeInProgressException()
		{
			throw new InvalidOperationException("A project invocation is already in progress.  Wait for it to end before re-invoking.");
		}

		/// <summary>Gets a value that indicates whether a project is loaded.</summary>
		/// <value>
		/// <b>true</b> if a project has been loaded into the adapter,
		/// otherwise <b>false</b>.
		/// </value>
		public Boolean ProjectLoaded { get { return m_loadState == ProjectLoadState.Loaded; } }

		#endregion

		#region Invoking

		private void DisposeOfProjectAdapter()
		{
			// A using statement on a null reference disposes nothing, so this is valid when no
			// adapter was created.
			using(m_adapter) {}
			m_adapter = null;
		}

		/// <summary>
		/// Only one invocation may run at a time. The flag is tested and set under the same lock as
		/// the load state, so two callers cannot both pass.
		/// </summary>
		private void SetInvocationInProgress()
		{
			lock(m_lockObj)
			{
				CheckDisposed();
				CheckForNotLoadedProject();
				if(m_invocationInProgress)
				{
					ThrowInvokeInProgressException();
				}
				m_invocationInProgress = true;
			}
		}

		private void ResetInvocationInProgress()
		{
			lock(m_lockObj)
			{
				m_invocationInProgress = false;
			}
		}

		/// <summary>
		/// Sets the project running.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// <ul><li>
		/// No project is loaded.
		/// </li><li>
		/// An invocation of the project's services is already in progress.
		/// </li></ul>
		/// </exception>
		///
		/// <exception cref="AbortableOperationException">
		/// The project has been aborted as a result of catastrophic failure and cannot be used until re-loaded.
		/// </exception>
		/// <exception cref="ObjectDisposedException">The adapter has already been disposed.</exception>
		public void Invoke()
		{
			SetInvocationInProgress();
			// The finally clears the flag even when the project throws, so one failed invocation
			// does not block every later one.
			try
			{
				// When UseOperationTimeout is set, the call is bounded by OperationTimeout;
				// otherwise it waits without a limit.
				if(UseOperationTimeout)
				{
					m_adapter.Invoke(OperationTimeout);
				}
				else
				{
					m_adapter.Invoke();
				}
			}
			finally
			{
				ResetInvocationInProgress();
			}
		}

		/// <summary>
		/// Sets the project running, passing it the specified data of a type that it expects.
		/// </summary>
		/// <typeparam name="T">The type of data that the project expects.</typeparam>
		/// <param name="data">
		/// The data to pass to the project.  This parameter may be <b>null</b> if the project expects,
		/// and supports, a <b>null</b> argument.
		/// </param>
		/// <exception cref="InvalidCastException">
		/// The project does not expect an object of the specified type.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// <ul><li>
		/// No project is loaded.
		/// </li><li>
		/// An invocation of the project's services is already in progress.
		/// </li></ul>
		/// </exception>
		///
		/// <exception cref="AbortableOperationException">
		/// The project has been aborted as a result of catastrophic failure and cannot be used until re-loaded.
		/// </exception>
		/// <exception cref="ObjectDisposedException">The adapter has already been disposed.</exception>
		public void Invoke<T>(T data)
		{
			SetInvocationInProgress();
			try
			{
				if(UseOperationTimeout)
				{
					m_adapter.Invoke(data, OperationTimeout);
				}
				else
				{
					m_adapter.Invoke(data);
				}
			}
			finally
			{
				ResetInvocationInProgress();
			}
		}

		/// <summary>
		/// Sets the project running, expecting it to return to the caller data of a type that it supports.
		/// </summary>
		/// <typeparam name="T">The type of data that the project supports.</typeparam>
		/// <returns>
		/// The data returned from the project.
		/// </returns>
		/// <exception cref="InvalidCastException">
		/// The project does not support an object of the specified type.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// <ul><li>
		/// No project is loaded.
		/// </li><li>
		/// An invocation of the project's services is already in progress.
		/// </li></ul>
		/// </exception>
		/// <exception cref="AbortableOperationException">
		/// The project has been aborted as a result of catastrophic failure and cannot be used until re-loaded.
		/// </exception>
		/// <exception cref="ObjectDisposedException">The adapter has already been disposed.</exception>
		public T Invoke<T>()
		{
			SetInvocationInProgress();
			try
			{
				if(UseOperationTimeout)
				{
					return m_adapter.Invoke<T>(OperationTimeout);
				}
				else
				{
					return m_adapter.Invoke<T>();
				}
			}
			finally
			{
				ResetInvocationInProgress();
			}
		}

		/// <summary>
		/// Sets the project running, passing it the specified data of a type that it expects.  It is expected to
		/// return to the caller data of a type that it supports.
		/// </summary>
		/// <typeparam name="T1">The type of data that the project expects.</typeparam>
		/// <typeparam name="T2">The type of data that the project supports.</typeparam>
		/// <param name="data">
		/// The data to pass to the project.  This parameter may be <b>null</b> if the project expects,
		/// and supports, a <b>null</b> argument.
		/// </param>
		/// <returns>
		/// The data returned from the project.
		/// </returns>
		/// <exception cref="InvalidCastException">
		/// The project does not expect an object of the specified type.
		/// <br/>-or-<br/>
		/// The project does not support an object of the specified type.
		/// </exception>
		/// <exception cref="InvalidOperationException">
		/// <ul><li>
		/// No project is loaded.
		/// </li><li>
		/// An invocation of the project's services is already in progress.
		/// </li></ul>
		/// </exception>
		/// <exception cref="AbortableOperationException">
		/// The project has been aborted as a result of catastrophic failure and cannot be used until re-loaded.
		/// </exception>
		/// <exception cref="ObjectDisposedException">The adapter has already been disposed.</exception>
		public T2 Invoke<T1, T2>(T1 data)
		{
			SetInvocationInProgress();
			try
			{
				if(UseOperationTimeout)
				{
					return m_adapter.Invoke<T1, T2>(data, OperationTimeout);
				}
				else
				{
					return m_adapter.Invoke<T1, T2>(data);
				}
			}
			finally
			{
				ResetInvocationInProgress();
			}
		}

		/// <summary>Unloads the project that is currently loaded.</summary>
		public void Unload()
		{
			Boolean unloading = false;
			lock(m_lockObj)
			{
				if(ProjectLoaded)
				{
					// Only the caller that moves the state from Loaded to Unloading does the
					// teardown. Calling Unload when nothing is loaded does nothing. While the
					// state is Unloading, a new Load is refused as already loaded.
					m_loadState = ProjectLoadState.Unloading;
					unloading = true;
				}
			}
			if(unloading)
			{
				// The project is discarded before the count is decremented, so its handler is off
				// the coordinator before the coordinator may be stopped.
				DiscardProject();
				DecrementLoadedProjectCount();
				ResetInvocationInProgress();
				DisposeOfProjectAdapter();
				// NotLoaded is set last, so no new load can start until the teardown has finished.
				m_loadState = ProjectLoadState.NotLoaded;
			}
		}

		private void DiscardProject()
		{
			IProject project = m_project;
			if(project != null)
			{
				// The finally clears m_project even if stopping, aborting or disposing throws, so
				// a later discard finds nothing to tear down again.
				try
				{
					//  Prior to aborting, stop the project engine.
					project.IsRunning = false;
					//  Sever its links to the relayer before aborting.
					ThreadCoordinator.GetCoordinator().ErrorThrown -= m_callbackRelayer.Coordinator_ErrorThrown;
					project.CallbackRelayer = null;
					Abort(project);
					project.Dispose();
				}
				finally
				{
					m_project = null;
				}
			}
		}

		private static Boolean Abort(IProject project)
		{
			var timeout = new TimeSpan(0, 0, 5); //  5 seconds.
			// The abort runs on its own background thread and is waited on for at most 5 seconds,
			// so a hung abort cannot block Unload or keep the process alive. A false result means
			// the abort did not finish in time; DiscardProject ignores it and still disposes the
			// project.
			var abortThread = new Thread(()=>{project.Abort();}){IsBackground = true};
			abortThread.Start();
			return abortThread.Join(timeout);
		}
		#endregion

		#region Release of resources

		/// <summary>
		/// Releases all managed and unmanaged resources used by the adapter.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Without this, the finaliser would later run Dispose(false) and could decrement the
			// loaded-project count a second time.
			GC.SuppressFinalize(this);
		}

		private void CheckDisposed()
		{
			if(m_disposed)
			{
				throw new ObjectDisposedException(typeof(DirectAdapter).FullName);
			}
		}

		private void Dispose(Boolean disposing)
		{
			//
			//  Dispose() calls Dispose(true).
			//  The finaliser calls Dispose(false).
			//
			if(!m_disposed)
			{
				Boolean gotLock = false;
				try
				{
					// The first test of m_disposed is unlocked and is repeated here under the
					// lock, so only one caller sets the flag and tears down. Unload re-enters
					// m_lockObj from inside this lock, which works because Monitor locks are
					// re-entrant.
					Monitor.Enter(m_lockObj, ref gotLock);
					if(!m_disposed)
					{
						m_disposed = true;
						if(disposing)
						{
							Unload();
						}
						else
						{
							//  Runtime shutdown condition.
							if(m_loadState != ProjectLoadState.NotLoaded)
							{
								// The finaliser must not touch the project or other managed
								// objects, which may already have been finalised. It only gives
								// back this adapter's share of the loaded-project count, so the
								// coordinator still stops once the last adapter goes.
								DecrementLoadedProjectCount();
							}
						}
					}
				}
				finally
				{
					if(gotLock)
					{
						Monitor.Exit(m_lockObj);
					}
				}
			}
		}

		/// <summary>
		/// Releases all unmanaged resources used by the adapter and reclaims memory occupied by managed objects that are no longer in use if
		/// the application terminates before <b>Dispose</b> has been called.
		/// </summary>
		~DirectAdapter()
		{
			Dispose(false);
		}

		#endregion

		//==============================================================================================

		private DALLETRA.TransformFramework.Server.IProject m_project;
		private Action<String> m_loadFileAction = null;
		private Action<Assembly, String> m_loadResourceAction = null;
		private ProjectLoadState m_loadState = ProjectLoadState.NotLoaded;
		private ProjectAdapter m_adapter = null;
		private CallbackRelayer m_callbackRelayer = null;
		private Boolean m_invocationInProgress = false;
		/// <summary>
		/// Volatile, because Dispose reads the flag before taking the lock and must see a value
		/// written by another thread.
		/// </summary>
		private volatile Boolean m_disposed = false;
		/// <summary>
		/// This lock guards the load state, the pending load delegates and the invocation flag.
		/// </summary>
		private Object m_lockObj = new Object();
	}

}
