/*
 * Runs a project once on a service host and blocks until the host ends the run. The synchronous
 * Execute overloads load project bytes from a file, a resource or an in-memory project, may add
 * serialised data and a signature, send channel.Start, then wait on a conclude event that
 * SessionEnded or ChannelFaulted sets. Two ManualResetEvents guarded by m_lockObj mark a run as
 * starting and as in progress: they refuse overlapping runs and let Terminate hold Stop back until
 * Start has gone out. BeginExecute overloads store a delegate and BeginInvoke it; EndExecute finds
 * the stored delegate and calls EndInvoke.
 */
#region Using Directives

using System;
using System.Threading;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;

using DALLETRA.LicenceFacilitator;
using DALLETRA.Resources;
using DALLETRA.Serialization;
using DALLETRA.Events;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;

#endregion

namespace DALLETRA.FrameworkAdapter
{
	public abstract class OneTimeExecutionAdapterBase<T> : ProjectRuntimeAdapterBase<T> where T : IBasicProjectService
	{
		#region Fields

		/// <summary>
		/// Guards both wait handles, the stored async delegates in EndExecute, the captured data
		/// and the recorded fault.
		/// </summary>
		private readonly object m_lockObj = new object();

		/// <summary>
		/// Exists from CreateWaitHandles until the run's wait is over; while it exists another
		/// synchronous run is refused. SessionEnded and ChannelFaulted set it to release the
		/// waiting Execute.
		/// </summary>
		private ManualResetEvent m_concludeOpMre;
		/// <summary>
		/// Created by a BeginExecute call or by CreateWaitHandles, then set and disposed once Start
		/// has been sent; Terminate waits on it so Stop is not sent before Start unless
		/// OperationTimeout elapses first, and BeginExecute is refused while it exists.
		/// </summary>
		private ManualResetEvent m_initiateOpMre;

		/// <summary>
		/// First data object received in the current run; handed to the OperationResult and then
		/// cleared.
		/// </summary>
		private object m_projectData;

		/// <summary>
		/// Each BeginExecute overload stores the delegate it invokes in the field of matching type;
		/// EndExecute reads and clears all eight.
		/// </summary>
		private Func<string, IOperationResult> m_executeFileNoDataNoSigFunc;
		private Func<string, string, IOperationResult> m_executeFileNoDataWithSigFunc;
		private Func<string, object, IOperationResult> m_executeFileWithDataNoSigFunc;
		private Func<string, object, string, IOperationResult> m_executeFileWithDataWithSigFunc;
		private Func<Assembly, string, IOperationResult> m_executeResourceNoDataNoSigFunc;
		private Func<Assembly, string, string, IOperationResult> m_executeResourceNoDataWithSigFunc;
		private Func<Assembly, string, object, IOperationResult> m_executeResourceWithDataNoSigFunc;
		private Func<Assembly, string, object, string, IOperationResult> m_executeResourceWithDataWithSigFunc;

		/// <summary>
		/// Recorded by ChannelFaulted on the callback thread and rethrown by CheckException on the
		/// thread running Execute.
		/// </summary>
		private Exception m_exception;

		/// <summary>
		/// Volatile because OnDataReceived reads it before taking the lock; reset to false at the
		/// start of each synchronous run.
		/// </summary>
		private volatile bool m_outputReceived;

		#endregion

		#region Properties

		internal abstract ClientMode Mode
		{
			get;
		}

		#endregion

		#region Constructors

		protected OneTimeExecutionAdapterBase()
		{ }

		protected OneTimeExecutionAdapterBase(string hostEndpointUri, Binding binding)
			: base(hostEndpointUri, binding)
		{ }

		protected OneTimeExecutionAdapterBase(string endpointConfigurationName)
			: base(endpointConfigurationName)
		{ }

		#endregion

		#region Execute

		// Execute project file with no data and no signature

		public IOperationResult Execute(string filePath)
		{
			// The loader runs inside the core Execute's try block, so a failing load still
			// disposes the wait handles.
			return Execute(delegate
			               	{
			               		return LoadFile(filePath, PerformDeserialisationCycle);
			               	});
		}

		// Execute project resource with no data and no signature

		public IOperationResult Execute(Assembly assembly, string resourceName)
		{
			return Execute(delegate
			               	{
			               		return LoadResource(assembly, resourceName, PerformDeserialisationCycle);
			               	});
		}

		// Execute project 'in-memory' object (Only relevant to Interactive Mode) with no data and no signature

		internal IOperationResult Execute(IProject project)
		{
			return Execute(delegate
			               	{
			               		return LoadProject(project);
			               	});
		}

		// Execute project with no data and no signature

		protected IOperationResult Execute(Func<byte[]> byteAcquirer)
		{
			// Called before the try block, so a call refused because a run is in progress throws
			// without the finally disposing that other run's handles.
			CreateWaitHandles();

			// Cleared so OnDataReceived captures the first data object of this run.
			m_outputReceived = false;

			try
			{
				byte[] bytes = byteAcquirer();

				// Completion arrives later through the callbacks that set m_concludeOpMre.
				PerformServiceAction(delegate (T channel) { channel.Start(Mode, bytes); });

				return ConcludeSynchronousOperation();
			}
			finally
			{
				// Reached on success, timeout and exceptions alike, so the handles of a finished
				// or failed run do not block the next one.
				DisposeOfWaitHandles();
			}
		}

		private void ThrowInProgressException()
		{
			throw new InvalidOperationException("Project execution is already in progress.");
		}

		private void DisposeOfWaitHandles()
		{
			lock (m_lockObj)
			{
				DisposeOfWaitHandle(ref m_initiateOpMre);
				DisposeOfWaitHandle(ref m_concludeOpMre);
			}
		}

		private void DisposeOfWaitHandle(ref ManualResetEvent mre)
		{
			// A using statement on a null reference skips Dispose, so disposing an absent handle
			// does nothing; nulling the field is what the in-progress checks test.
			using (mre) { }
			mre = null;
		}

		#endregion

		#region Async Execute

		// Async Execute project file with no data and no signature

		public IAsyncResult BeginExecute(string filePath, AsyncCallback userCallback, object stateObject)
		{
			// Reserves only the initiate handle; the pooled Execute then adds the conclude handle
			// and reuses this one, so a Terminate issued right after BeginExecute waits until
			// Start has been sent.
			CreateInitiateOpWaitHandle();

			// Binds to Execute(string) above.
			m_executeFileNoDataNoSigFunc = Execute;

			return m_executeFileNoDataNoSigFunc.BeginInvoke(filePath, userCallback, stateObject);
		}

		// Async Execute project resource with no data and no signature

		public IAsyncResult BeginExecute(Assembly assembly, string resourceName, AsyncCallback userCallback, object stateObject)
		{
			CreateInitiateOpWaitHandle();

			m_executeResourceNoDataNoSigFunc = Execute;

			return m_executeResourceNoDataNoSigFunc.BeginInvoke(assembly, resourceName, userCallback, stateObject);
		}

		#endregion

		#region Execute Variations

		// Execute project file with no data and a signature

		public IOperationResult Execute(string filePath, string signature)
		{
			return Execute(delegate
			               	{
			               		return LoadFile(filePath, PerformDeserialisationCycle);
			               	}, signature);
		}

		// Execute project resource with no data and a signature

		public IOperationResult Execute(Assembly assembly, string resourceName, string signature)
		{
			return Execute(delegate
			               	{
			               		return LoadResource(assembly, resourceName, PerformDeserialisationCycle);
			               	}, signature);
		}

		// Execute project with no data and a signature

		private IOperationResult Execute(Func<byte[]> byteAcquirer, string signature)
		{
			CreateWaitHandles();

			m_outputReceived = false;

			try
			{
				byte[] bytes = byteAcquirer();

				PerformServiceAction(delegate (T channel) { channel.Start(Mode, bytes, signature); });

				return ConcludeSynchronousOperation();
			}
			finally
			{
				DisposeOfWaitHandles();
			}
		}

		#endregion

		#region Async Execute Variations

		// Async Execute project file with no data and a signature

		public IAsyncResult BeginExecute(string filePath, string signature, AsyncCallback userCallback, object stateObject)
		{
			CreateInitiateOpWaitHandle();

			m_executeFileNoDataWithSigFunc = Execute;

			return m_executeFileNoDataWithSigFunc.BeginInvoke(filePath, signature, userCallback, stateObject);
		}

		// Async Execute project resource with no data and a signature

		public IAsyncResult BeginExecute(Assembly assembly, string resourceName, string signature, AsyncCallback userCallback, object stateObject)
		{
			CreateInitiateOpWaitHandle();

			m_executeResourceNoDataWithSigFunc = Execute;

			return m_executeResourceNoDataWithSigFunc.BeginInvoke(assembly, resourceName, signature, userCallback, stateObject);
		}

		#endregion

		#region Execute Variations

		// Execute project file with data and no signature

		public IOperationResult Execute(string filePath, object data)
		{
			return Execute(delegate
			               	{
			               		return LoadFile(filePath, PerformDeserialisationCycle);
			               	}, data);
		}

		// Execute project resource with data and no signature

		public IOperationResult Execute(Assembly assembly, string resourceName, object data)
		{
			return Execute(delegate
			               	{
			               		return LoadResource(assembly, resourceName, PerformDeserialisationCycle);
			               	}, data);
		}

		// Execute project with data and no signature

		protected IOperationResult Execute(Func<byte[]> byteAcquirer, object data)
		{
			CreateWaitHandles();

			m_outputReceived = false;

			try
			{
				byte[] projectBytes = byteAcquirer();
				byte[] dataBytes = Serialise(data);

				PerformServiceAction(delegate(T channel) { channel.Start(Mode, projectBytes, dataBytes); });

				return ConcludeSynchronousOperation();
			}
			finally
			{
				DisposeOfWaitHandles();
			}
		}

		/// <summary>
		/// The conclude handle alone decides whether a run is in progress; an initiate handle left
		/// by BeginExecute is kept, not replaced.
		/// </summary>
		private void CreateWaitHandles()
		{
			lock (m_lockObj)
			{
				if (m_concludeOpMre != null)
					ThrowInProgressException();

				m_concludeOpMre = new ManualResetEvent(false);
				
				if (m_initiateOpMre == null)
					m_initiateOpMre = new ManualResetEvent(false);
			}
		}

		/// <summary>
		/// Checks only the initiate handle, so BeginExecute is refused from this point until the
		/// run it starts has sent Start; after that, a clash is only detected by CreateWaitHandles
		/// on the pooled thread and surfaces from EndExecute.
		/// </summary>
		protected void CreateInitiateOpWaitHandle()
		{
			lock (m_lockObj)
			{
				if (m_initiateOpMre != null)
					ThrowInProgressException();

				m_initiateOpMre = new ManualResetEvent(false);
			}
		}

		/// <summary>
		/// Sets and disposes the initiate handle first, releasing any Terminate waiting on it, then
		/// waits for the conclude handle. On timeout it calls Terminate, which now finds no
		/// initiate handle and sends Stop at once, then throws TimeoutException; the caller's
		/// finally disposes the handles.
		/// </summary>
		private IOperationResult ConcludeSynchronousOperation()
		{
			lock (m_lockObj)
			{
				m_initiateOpMre.Set();
				DisposeOfWaitHandle(ref m_initiateOpMre);
			}

			if (UseOperationTimeout)
			{
				if (!m_concludeOpMre.WaitOne(OperationTimeout))
				{
					Terminate();

					throw new TimeoutException();
				}
			}
			else
			{
				m_concludeOpMre.WaitOne();
			}

			// After the wait, the fault check and the data hand-off happen under the lock, so a
			// late OnDataReceived or ChannelFaulted cannot interleave with them.
			lock (m_lockObj)
			{
				DisposeOfWaitHandle(ref m_concludeOpMre);

				// Throws the recorded channel fault instead of returning a result; the conclude
				// handle is already disposed at this point.
				CheckException();

				object projectData = m_projectData;
				m_projectData = null;

				// LastOperationStatus and ErrorsEncountered come from the base class.
				return new OperationResult(LastOperationStatus, ErrorsEncountered, projectData);
			}
		}

		/// <summary>
		/// Reads and clears the field so one fault is thrown once and does not carry into the next
		/// run.
		/// </summary>
		private void CheckException()
		{
			Exception exception = m_exception;
			m_exception = null;

			if (exception != null)
				throw exception;
		}

		#endregion

		#region Async Execute Variations

		// Async Execute project file with data and no signature

		public IAsyncResult BeginExecute(string filePath, object data, AsyncCallback userCallback, object stateObject)
		{
			CreateInitiateOpWaitHandle();

			m_executeFileWithDataNoSigFunc = Execute;

			return m_executeFileWithDataNoSigFunc.BeginInvoke(filePath, data, userCallback, stateObject);
		}

		// Async Execute project resource with data and no signature

		public IAsyncResult BeginExecute(Assembly assembly, string resourceName, object data, AsyncCallback userCallback, object stateObject)
		{
			CreateInitiateOpWaitHandle();

			m_executeResourceWithDataNoSigFunc = Execute;

			return m_executeResourceWithDataNoSigFunc.BeginInvoke(assembly, resourceName, data, userCallback, stateObject);
		}

		#endregion

		#region Execute Variations

		// Execute project file with data and a signature

		public IOperationResult Execute(string filePath, object data, string signature)
		{
			return Execute(delegate
			               	{
			               		return LoadFile(filePath, PerformDeserialisationCycle);
			               	}, data, signature);
		}

		// Execute project resource with data and a signature

		public IOperationResult Execute(Assembly assembly, string resourceName, object data, string signature)
		{
			return Execute(delegate
			               	{
			               		return LoadResource(assembly, resourceName, PerformDeserialisationCycle);
			               	}, data, signature);
		}

		// Execute project with data and a signature

		private IOperationResult Execute(Func<byte[]> byteAcquirer, object data, string signature)
		{
			CreateWaitHandles();

			m_outputReceived = false;

			try
			{
				byte[] projectBytes = byteAcquirer();
				byte[] dataBytes = Serialise(data);

				PerformServiceAction(delegate(T channel) { channel.Start(Mode, projectBytes, dataBytes, signature); });

				return ConcludeSynchronousOperation();
			}
			finally
			{
				DisposeOfWaitHandles();
			}
		}
		#endregion

		#region Async Execute Variations

		// Async Execute project file with data and a signature

		public IAsyncResult BeginExecute(string filePath, object data, string signature, AsyncCallback userCallback, object stateObject)
		{
			CreateInitiateOpWaitHandle();

			m_executeFileWithDataWithSigFunc = Execute;

			return m_executeFileWithDataWithSigFunc.BeginInvoke(filePath, data, signature, userCallback, stateObject);
		}

		// Async Execute project resource with data and a signature

		public IAsyncResult BeginExecute(Assembly assembly, string resourceName, object data, string signature, AsyncCallback userCallback, object stateObject)
		{
			CreateInitiateOpWaitHandle();

			m_executeResourceWithDataWithSigFunc = Execute;

			return m_executeResourceWithDataWithSigFunc.BeginInvoke(assembly, resourceName, data, signature, userCallback, stateObject);
		}

		// The End*() call is the same no matter how many parameters were passed into the 
		// corresponding Begin* call, so we just have use one generic End*() method.

		public virtual IOperationResult EndExecute(IAsyncResult result)
		{
			// Snapshots and clears all stored delegates under the lock, so a second EndExecute for
			// the same run throws the no-execution error.
			Func<string, IOperationResult> executeFileNoDataNoSigFunc;
			Func<string, string, IOperationResult> executeFileNoDataWithSigFunc;
			Func<string, object, IOperationResult> executeFileWithDataNoSigFunc;
			Func<string, object, string, IOperationResult> executeFileWithDataWithSigFunc;
			Func<Assembly, string, IOperationResult> executeResourceNoDataNoSigFunc;
			Func<Assembly, string, string, IOperationResult> executeResourceNoDataWithSigFunc;
			Func<Assembly, string, object, IOperationResult> executeResourceWithDataNoSigFunc;
			Func<Assembly, string, object, string, IOperationResult> executeResourceWithDataWithSigFunc;

			lock (m_lockObj)
			{
				executeFileNoDataNoSigFunc = m_executeFileNoDataNoSigFunc;
				executeFileNoDataWithSigFunc = m_executeFileNoDataWithSigFunc;
				executeFileWithDataNoSigFunc = m_executeFileWithDataNoSigFunc;
				executeFileWithDataWithSigFunc = m_executeFileWithDataWithSigFunc;
				executeResourceNoDataNoSigFunc = m_executeResourceNoDataNoSigFunc;
				executeResourceNoDataWithSigFunc = m_executeResourceNoDataWithSigFunc;
				executeResourceWithDataNoSigFunc = m_executeResourceWithDataNoSigFunc;
				executeResourceWithDataWithSigFunc = m_executeResourceWithDataWithSigFunc;

				if (executeFileNoDataNoSigFunc == null 
					&& executeFileNoDataWithSigFunc == null
					&& executeFileWithDataNoSigFunc == null 
					&& executeFileWithDataWithSigFunc == null
					&& executeResourceNoDataNoSigFunc == null
					&& executeResourceNoDataWithSigFunc == null
					&& executeResourceWithDataNoSigFunc == null
					&& executeResourceWithDataWithSigFunc == null)
				{
					throw new InvalidOperationException("There is no project execution currently in progress.");
				}
				
				NullifyAsyncFuncs();
			}

			// EndInvoke runs outside the lock because it blocks until the pooled Execute returns,
			// and the callbacks that conclude that run need m_lockObj. For example, after
			// BeginExecute(filePath, data, userCallback, stateObject) only the
			// file-with-data-no-signature delegate is set, so the checks reach its EndInvoke
			// third.
			if (executeFileNoDataNoSigFunc != null)
				return executeFileNoDataNoSigFunc.EndInvoke(result);

			if (executeFileNoDataWithSigFunc != null)
				return executeFileNoDataWithSigFunc.EndInvoke(result);

			if (executeFileWithDataNoSigFunc != null)
				return executeFileWithDataNoSigFunc.EndInvoke(result);

			if (executeFileWithDataWithSigFunc != null)
				return executeFileWithDataWithSigFunc.EndInvoke(result);

			if (executeResourceNoDataNoSigFunc != null)
				return executeResourceNoDataNoSigFunc.EndInvoke(result);

			if (executeResourceNoDataWithSigFunc != null)
				return executeResourceNoDataWithSigFunc.EndInvoke(result);

			if (executeResourceWithDataNoSigFunc != null)
				return executeResourceWithDataNoSigFunc.EndInvoke(result);

			// Reached only when the first seven are null, so the check above guarantees this one
			// is set.
			return executeResourceWithDataWithSigFunc.EndInvoke(result);
		}

		private void NullifyAsyncFuncs()
		{
			m_executeFileNoDataNoSigFunc = null;
			m_executeFileNoDataWithSigFunc = null;
			m_executeFileWithDataNoSigFunc = null;
			m_executeFileWithDataWithSigFunc = null;
			m_executeResourceNoDataNoSigFunc = null;
			m_executeResourceNoDataWithSigFunc = null;
			m_executeResourceWithDataNoSigFunc = null;
			m_executeResourceWithDataWithSigFunc = null;
		}

		#endregion

		#region Terminate

		/// <summary>
		/// Returns at once when neither handle exists, that is when no run is starting or in
		/// progress.
		/// </summary>
		public void Terminate()
		{
			lock(m_lockObj)
			{
				if (m_initiateOpMre == null && m_concludeOpMre == null)
					return;
			}

			// Waits until Start has been sent or OperationTimeout elapses, so Stop does not reach
			// the host ahead of Start.
			WaitForSignalOrTimeout(m_initiateOpMre);
			PerformServiceAction(delegate(T channel) { channel.Stop(); });
		}

		private void WaitForSignalOrTimeout(ManualResetEvent mre)
		{
			if (mre != null)
			{
				try
				{
					// The bare catch swallows what WaitOne throws, such as ObjectDisposedException
					// when the handle is disposed concurrently, so Terminate still goes on to send
					// Stop.
					mre.WaitOne(OperationTimeout);
				}
				catch
				{ }
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Discards data captured so far; m_outputReceived stays true, so later data objects of the
		/// same run are not captured.
		/// </summary>
		protected override void OnSignalReceived()
		{
			base.OnSignalReceived();

			m_projectData = null;
		}

		/// <summary>
		/// Double-checked capture: the unlocked read skips the lock once data is held, and the
		/// locked recheck keeps two concurrent deliveries from both storing. Receiving A then B
		/// yields A as the result data.
		/// </summary>
		protected override void OnDataReceived(object obj)
		{
			base.OnDataReceived(obj);

			if (!m_outputReceived)
			{
				lock (m_lockObj)
				{
					if (!m_outputReceived)
					{
						m_outputReceived = true;
						m_projectData = obj;
					}
				}
			}
		}

		/// <summary>
		/// Acts only while a run waits: records the fault and releases the waiter, which then
		/// throws it from CheckException.
		/// </summary>
		protected override void ChannelFaulted()
		{
			lock (m_lockObj)
			{
				if (m_concludeOpMre != null)
				{
					m_exception = new ApplicationException("The communication channel to the service host has faulted.");
					m_concludeOpMre.Set();
				}
			}
		}

		/// <summary>
		/// The normal end of a run: releasing the conclude handle lets ConcludeSynchronousOperation
		/// build the result.
		/// </summary>
		protected override void SessionEnded(SessionEndReason reason)
		{
			base.SessionEnded(reason);

			lock (m_lockObj)
			{
				if (m_concludeOpMre != null)
				{
					m_concludeOpMre.Set();
				}
			}
		}

		#endregion
	}
}
