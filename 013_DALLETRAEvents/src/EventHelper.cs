namespace DALLETRA.Events
{
	using System;
	using System.Diagnostics;
	using System.Reflection;
	using System.Runtime.ExceptionServices;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// Fires a delegate by walking its invocation list, so each handler is called on its own.
	/// </summary>
	/// <remarks>The safe forms (<see cref="Fire"/>, <see cref="FireAsync"/>) isolate every handler: an
	/// exception thrown by one is traced and the remaining handlers still run. The unsafe forms let the
	/// exception of a handler escape.</remarks>
	public static class EventHelper
	{
		#region Public methods

		/// <summary>
		/// Calls every handler of the delegate on the caller's thread. A handler that throws does not
		/// stop the others; its exception is traced and swallowed.
		/// </summary>
		/// <param name="del">The delegate to fire; null does nothing.</param>
		/// <param name="args">The arguments to pass to each handler.</param>
		public static void Fire(Delegate del, params object[] args)
		{
			if(del == null)	return;

			foreach(Delegate sink in del.GetInvocationList())
				SafeInvoke(sink, args);
		}

		/// <summary>
		/// Calls every handler of the delegate on its own thread-pool thread and returns at once. A
		/// handler that throws is traced and does not affect the others.
		/// </summary>
		/// <param name="del">The delegate to fire; null does nothing.</param>
		/// <param name="args">The arguments to pass to each handler.</param>
		public static void FireAsync(Delegate del, params object[] args)
		{
			if(del == null)	return;

			foreach(Delegate sink in del.GetInvocationList())
			{
				Delegate handler = sink;
				ThreadPool.QueueUserWorkItem(state => SafeInvoke(handler, args));
			}
		}

		/// <summary>
		/// Calls every handler of the delegate on the caller's thread. The first handler to throw stops
		/// the firing and its exception reaches the caller.
		/// </summary>
		/// <param name="del">The delegate to fire; null does nothing.</param>
		/// <param name="args">The arguments to pass to each handler.</param>
		public static void UnsafeFire(Delegate del, params object[] args)
		{
			if(del == null)	return;

			foreach(Delegate sink in del.GetInvocationList())
				Invoke(sink, args);
		}

		/// <summary>
		/// Calls every handler of the delegate on its own thread-pool thread and returns at once. The
		/// exception of a handler is not caught; it is left on that handler's task.
		/// </summary>
		/// <param name="del">The delegate to fire; null does nothing.</param>
		/// <param name="args">The arguments to pass to each handler.</param>
		public static void UnsafeFireAsync(Delegate del, params object[] args)
		{
			if(del == null)	return;

			foreach(Delegate sink in del.GetInvocationList())
			{
				Delegate handler = sink;
				Task.Factory.StartNew(() => Invoke(handler, args));
			}
		}

		#endregion Public methods

		#region Private methods

		private static void SafeInvoke(Delegate sink, object[] args)
		{
			try
			{
				Invoke(sink, args);
			}
			catch(Exception ex)
			{
				Trace.TraceError("Event handler {0}.{1} threw: {2}",
				                 sink.Method.DeclaringType, sink.Method.Name, ex);
			}
		}

		/// <summary>
		/// Invokes one handler, passing on the handler's own exception rather than the reflection
		/// wrapper around it.
		/// </summary>
		private static void Invoke(Delegate sink, object[] args)
		{
			try
			{
				sink.DynamicInvoke(args);
			}
			catch(TargetInvocationException ex) when (ex.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
			}
		}

		#endregion Private methods
	}
}
