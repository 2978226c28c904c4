/*
 * Collects the first value a project's exit point emits and releases a waiting caller. The
 * non-generic base lets an owner hold a handler of any element type and still read its type,
 * re-arm it and close it. The generic class attaches a SocketDataHandler<T> to the exit socket and
 * gets each emitted value through its callback. The first value after construction or Reset is
 * stored in Data and sets the shared wait handle.
 */
using System;
using System.Threading;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.FrameworkAdapter
{
	internal abstract class ExitDataHandler
	{
		public abstract Type DataType { get; }


		protected ExitDataHandler()
		{
		}


		public abstract void Reset();


		public abstract void Close();
	}


	internal sealed class ExitDataHandler<T> : ExitDataHandler
	{
		private SocketDataHandler<T> m_handler;
		private ManualResetEvent m_waitHandle;
		private int m_returned;


		public ExitDataHandler(ISocket exitPoint, ManualResetEvent waitHandle)
		{
			m_handler = new SocketDataHandler<T>(exitPoint, this.HandleExitData);
			// An inoperable handler means the exit socket's data type cannot be converted to T, so
			// construction fails instead of returning a handler that would never fire.
			if (!m_handler.IsOperable)
				throw new InvalidOperationException(string.Format("Data of type '{0}' emitted from the project's exit-point cannot be converted to data of type '{1}'.", exitPoint.DataType.FullName, typeof(T).FullName));

			m_waitHandle = waitHandle;
		}


		private void HandleExitData(T data)
		{
			// The exchange makes only the first arrival after construction or Reset store data and
			// signal; later values are dropped until Reset clears the flag.
			if (Interlocked.Exchange(ref m_returned, 1) == 0)
			{
				this.Data = data;
				if (m_waitHandle != null)
				{
					// The owner may already have closed the shared wait handle, so a disposed
					// handle is ignored rather than thrown on the socket's callback thread.
					try
					{
						m_waitHandle.Set();
					}
					catch (ObjectDisposedException) { }
				}
			}
		}


		public T Data { get; private set; }


		public override Type DataType
		{
			get { return typeof(T); }
		}


		public override void Reset()
		{
			// Data is left as it was, so it still holds the previous value until a new one
			// arrives.
			m_returned = 0;
		}


		public override void Close()
		{
			m_handler.Close();
		}
	}
}
