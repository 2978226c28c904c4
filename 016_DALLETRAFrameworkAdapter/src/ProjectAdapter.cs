/*
 * Runs a loaded project as a blocking call. Each Invoke overload starts the entry point on a
 * ThreadCoordinator thread, then waits on one ManualResetEvent until an exit handler sets it or
 * the timeout expires. The overloads cover signal or data input combined with signal or data
 * output. Only one kind of exit handler is attached at a time, and each is swapped in or re-armed
 * before a run. A lock-guarded flag allows one invocation at a time. The entry-point pipe is
 * cached for the most recent input type.
 */
using System;
using System.Threading;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.FrameworkAdapter
{
	internal sealed class ProjectAdapter : IDisposable
	{

		private object m_lockObj = new object();

		private Type m_inputDataType;
		private bool m_emitsSignals;

		private IProject m_project;

		private SocketSignalHandler m_exitSignalHandler;
		private ExitDataHandler m_exitDataHandler;

		private ManualResetEvent m_mre;

		private bool m_invocationInProgress;
		private int m_returned;

		private object m_lastPipe;
		private Type m_lastInputDataType;


		public ProjectAdapter(IProject project)
		{
			m_project = project;
			// A null entry-point data type marks a project that takes a signal, which
			// CheckCanInputSignal relies on.
			m_inputDataType = project.EntryPoint.DataType;
			// Likewise a null exit-point data type means the project emits only signals, so the
			// data-returning overloads are refused.
			m_emitsSignals = project.ExitPoint.DataType == null;
			m_mre = new ManualResetEvent(false);
		}


		private void DiscardWaitHandle()
		{
			var mre = m_mre;
			if (mre != null)
			{
				mre.Close();
				m_mre = null;
			}
		}


		private void SetInvocationInProgress()
		{
			lock (m_lockObj)
			{
				// Testing and setting the flag inside the lock makes a second concurrent call
				// throw rather than share the wait handle.
				if (m_invocationInProgress)
					ThrowInvokeInProgressException();

				// Resetting the event before the run starts keeps a Set left over from the
				// previous run from releasing this wait at once.
				m_mre.Reset();
				m_invocationInProgress = true;
				m_returned = 0;
			}
		}


		private void ResetInvocationInProgress()
		{
			lock (m_lockObj)
			{
				m_invocationInProgress = false;
			}
		}


		private void ThrowInvokeInProgressException()
		{
			throw new InvalidOperationException("A project invocation is already in progress.  Wait for it to end before re-invoking.");
		}


		public void Invoke()
		{
			this.Invoke(Timeout.Infinite);
		}


		public void Invoke(int timeout)
		{
			CheckCanInputSignal();
			SetInvocationInProgress();

			try
			{
				CreateExitSignalHandlerIfNecessary();

				var p = (ISignalPlug)m_project.EntryPoint;
				InvokeAsync(o => p.Receive());
				WaitForEventOrTimeout(timeout);
			}
			finally
			{
				ResetInvocationInProgress();
			}
		}


		public void Invoke<T>(T data)
		{
			this.Invoke(data, Timeout.Infinite);
		}


		/// <summary>
		/// Unlike the signal-input overloads there is no CheckCanInputSignal here;
		/// GetEntryPointPipe instead throws if T cannot reach the entry point.
		/// </summary>
		public void Invoke<T>(T data, int timeout)
		{
			SetInvocationInProgress();

			try
			{
				CreateExitSignalHandlerIfNecessary();
				var pipe = this.GetEntryPointPipe<T>();
				bool transmitted = true;
				// A failed Transmit sets the event, so the wait returns without running out the
				// timeout and CheckTransmitted then throws the conversion error. For example,
				// Invoke(data, 5000) whose data cannot be converted ends with
				// InvalidOperationException, not TimeoutException.
				InvokeAsync(o => { transmitted = pipe.Transmit(data); if (!transmitted) TrySet(m_mre); });
				WaitForEventOrTimeout(timeout);

				this.CheckTransmitted(transmitted, data, m_project.EntryPoint.DataType);
			}
			finally
			{
				ResetInvocationInProgress();
			}
		}


		private static void TrySet(ManualResetEvent mre)
		{
			if (mre == null)
				return;

			try
			{
				mre.Set();
			}
			catch (ObjectDisposedException) { }
		}
		
	
		public T Invoke<T>()
		{
			return this.Invoke<T>(Timeout.Infinite);
		}


		public T Invoke<T>(int timeout)
		{
			this.CheckCanInputSignal();
			this.CheckCanOutputData();
			SetInvocationInProgress();

			try
			{
				CreateExitDataHandlerIfNecessary<T>();

				var p = (ISignalPlug)m_project.EntryPoint;
				InvokeAsync(o => p.Receive());
				WaitForEventOrTimeout(timeout);

				// CreateExitDataHandlerIfNecessary<T> has made the handler an ExitDataHandler<T>,
				// so this cast matches; Data is whatever value the handler captured first.
				var edh = m_exitDataHandler as ExitDataHandler<T>;
				return edh.Data;
			}
			finally
			{
				ResetInvocationInProgress();
			}
		}


		private Pipe<T> GetEntryPointPipe<T>()
		{
			Pipe<T> pipe;

			var ep = m_project.EntryPoint;
			var t = typeof(T);
			// Only the latest pipe is cached, so switching input types between calls creates a new
			// pipe each time. If Pipe<T>.Create returns null, the method throws and the cache is
			// left unchanged.
			if (m_lastInputDataType == t)
			{
				pipe = (Pipe<T>)m_lastPipe;
			}
			else
			{
				pipe = Pipe<T>.Create(ep);
				if (pipe == null)
					throw new InvalidOperationException(string.Format("Data of type '{0}' cannot be converted to the project's entry-point data type ('{1}').", typeof(T).FullName, ep.DataType.FullName));
				m_lastPipe = pipe;
				m_lastInputDataType = t;
			}

			return pipe;
		}


		public T2 Invoke<T1, T2>(T1 data)
		{
			return this.Invoke<T1, T2>(data, Timeout.Infinite);
		}


		public T2 Invoke<T1, T2>(T1 data, int timeout)
		{
			this.CheckCanOutputData();
			SetInvocationInProgress();

			try
			{
				CreateExitDataHandlerIfNecessary<T2>();

				var pipe = this.GetEntryPointPipe<T1>();
				bool transmitted = true;
				InvokeAsync(o => { transmitted = pipe.Transmit(data); if (!transmitted) TrySet(m_mre); });
				WaitForEventOrTimeout(timeout);

				this.CheckTransmitted(transmitted, data, m_project.EntryPoint.DataType);

				var edh = m_exitDataHandler as ExitDataHandler<T2>;
				return edh.Data;
			}
			finally
			{
				ResetInvocationInProgress();
			}
		}


		private void InvokeAsync(WaitCallback callback)
		{
			var tc = ThreadCoordinator.GetCoordinator();
			tc.StartNewThread(callback, null);

			// The project is marked running only after its thread has been started.
			m_project.IsRunning = true;
		}


		private void WaitForEventOrTimeout(int timeout)
		{
			// Timeout.Infinite waits without limit. On timeout the exception passes through the
			// caller's finally, which clears the in-progress flag, but nothing here stops the
			// started thread.
			if (!m_mre.WaitOne(timeout))
				throw new TimeoutException("The project failed to respond in the allotted time.");
		}


		private void CheckCanInputSignal()
		{
			if (m_inputDataType != null)
				throw new InvalidOperationException(string.Format("The project requires data of type '{0}' to be input.", m_inputDataType.FullName));
		}


		private void CheckCanOutputData()
		{
			if (m_emitsSignals)
				throw new InvalidOperationException("The project does not emit data.");
		}


		private void CheckTransmitted<T>(bool transmitted, T data, Type entryPointType)
		{
			if (!transmitted)
				throw new InvalidOperationException(string.Format("Failed to convert '{0}' to the project's entry-point data type ('{1}').", data, entryPointType.FullName));
		}


		private void HandleExitSignal()
		{
			// Only the first exit signal of an invocation sets the event; SetInvocationInProgress
			// sets m_returned back to zero for the next run.
			if (Interlocked.Exchange(ref m_returned, 1) == 0)
				TrySet(m_mre);
		}


		private void CreateExitSignalHandlerIfNecessary()
		{
			// Signal mode removes any data handler, as CreateExitDataHandlerIfNecessary removes
			// the signal handler, so only one exit handler listens at a time.
			DiscardExitDataHandler();

			if (m_exitSignalHandler == null)
				m_exitSignalHandler = new SocketSignalHandler(m_project.ExitPoint, this.HandleExitSignal);
		}


		private void DiscardExitSignalHandler()
		{
			var esh = m_exitSignalHandler;
			if (esh != null)
				esh.Close();

			m_exitSignalHandler = null;
		}


		private void CreateExitDataHandlerIfNecessary<T>()
		{
			DiscardExitSignalHandler();

			// if the last exit data handler is of the wrong type or nonexistent, throw the old one out and create a new one

			if (m_exitDataHandler == null)
			{
				// The handler gets the same event the caller waits on, so its first value ends
				// WaitForEventOrTimeout.
				m_exitDataHandler = new ExitDataHandler<T>(m_project.ExitPoint, m_mre);
				return;
			}

			// A handler for another element type is closed and replaced. A handler for the same
			// type is re-armed with Reset, so it captures one value again.
			if (m_exitDataHandler.DataType != typeof(T))
			{
				DiscardExitDataHandler();
				m_exitDataHandler = new ExitDataHandler<T>(m_project.ExitPoint, m_mre);
				return;
			}

			m_exitDataHandler.Reset();
		}


		private void DiscardExitDataHandler()
		{
			var edh = m_exitDataHandler;
			if (edh != null)
				edh.Close();

			m_exitDataHandler = null;
		}


		public void Dispose()
		{
			// The wait handle is closed first; handlers that fire later find it disposed and
			// swallow the exception in their Set calls.
			DiscardWaitHandle();
			DiscardExitSignalHandler();
			DiscardExitDataHandler();
		}
	}
}
