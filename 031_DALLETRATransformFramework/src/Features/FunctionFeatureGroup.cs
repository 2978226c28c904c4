using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Threading;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TypeBrowser;
using DALLETRA.TypeConversion;

namespace DALLETRA.TransformFramework.Features
{
	/// <summary>
	/// Sends a value to the input and blocks until the output delivers a result, the timeout passes
	/// or the group is aborted.
	/// </summary>
	[Serializable]
	[GenericParameter("TIn", typeof(TextResources), "GPD_FunctionFeatureGroup_TIn")]
	[GenericParameter("TOut", typeof(TextResources), "GPD_FunctionFeatureGroup_TOut")]
	public abstract class FunctionFeatureGroup<TIn, TOut> : InputOutputGroupBase
	{
		#region Fields

		// Configurable aspects of the function feature group.
		private int m_timeout = 10000;
		[OptionalField]
		private bool m_invokeUsingEntryThread;

		// Functionality used by the function feature group.
		[NonSerialized]
		private bool m_invoking;
		[NonSerialized]
		private volatile System.Threading.AutoResetEvent m_waitHandle;
		[NonSerialized]
		private TOut m_receivedData;

		#endregion

		#region Constructors

		protected FunctionFeatureGroup() { }
		protected FunctionFeatureGroup(string name) : base(name) { }

		#endregion
		
        protected override ISocket CreateInput(string name)
        {
            return FactoryProvider.GetConnectorFactory().CreateSocket<TIn>(name);
        }

        protected override IPlug CreateOutput(string name)
        {
            return FactoryProvider.GetConnectorFactory().CreatePlug<TOut>(name, HandleOutput);
        }

		#region Functionality

		/// <summary>
		/// Executes the function with the specified data.
		/// </summary>
		/// <param name="data">The input parameter to the function.</param>
		/// <returns>The return value from the function.</returns>
		protected TOut InvokeFunction(TIn data)
		{
			bool canInvoke = false;
			TOut received = default(TOut);
			bool gotLock = false;
			try
			{
				Monitor.Enter(SyncLock, ref gotLock);
				
				// Only one call may be pending per instance; a second concurrent call throws
				// instead of waiting.
				if (!m_invoking)
					canInvoke = m_invoking = true;
			}
			finally
			{
				if (gotLock)
					Monitor.Exit(SyncLock);
			}

			if (canInvoke)
			{
				try
				{
					var waitHandle = GetWaitHandle();

					// Clearing the previous result and resetting the handle before triggering
					// keeps a stale signal from releasing this wait early.
					m_receivedData = default(TOut);

					// Reset the wait handle - causing it to block when waiting.
					waitHandle.Reset();

					// With the entry thread the whole downstream chain runs before WaitOne, which
					// then returns at once if the output was already signalled.
					if (InvokeUsingEntryThread)
						TriggerInput(data);
					else
					{
						var threadCoordinator = ThreadCoordinator.GetCoordinator();
						threadCoordinator.StartNewThread(o => TriggerInput(data), null);
					}
					
					// Wait for the wait handle to be signalled, or the timeout to expire.
					var result = waitHandle.WaitOne(Timeout);

					// Abort also signals the handle, so the abort check must come before treating
					// a signalled wait as success.
					if (Aborted)
					{
						var componentName = GetHierarchicalName();
						Throw(String.Format(TextResources.ErrMsg_AbortedDuringFunctionCall, componentName), true);
					}
					else if (!result)
					{
						// On timeout, e.g. Timeout of 10000 elapsing after 10 seconds with no
						// output, the group is aborted and reset before the error is thrown.
						Abort();
						Reset();
						Throw(TextResources.ErrMsg_FunctionCallTimeout, true);
					}
				}
				finally
				{
					// Cleared in finally so a thrown timeout or abort still allows the next call.
					received = m_receivedData;
					m_invoking = false;
				}
			}
			else
				Throw(TextResources.ErrMsg_FunctionInvokedResponsePending, true);

			return received;
		}

		private AutoResetEvent GetWaitHandle()
		{
			// Lazily create the wait handle.
			if (m_waitHandle == null)
			{
				bool gotLock = false;
				try
				{
					Monitor.Enter(SyncLock, ref gotLock);
					// Double-checked so concurrent callers create only one handle; the field is
					// volatile for the unlocked first read.
					if (m_waitHandle == null)
						m_waitHandle = new AutoResetEvent(false);
				}
				finally
				{
					if (gotLock)
						Monitor.Exit(SyncLock);
				}
			}
			return m_waitHandle;
		}
		
		/// <summary>
		/// Called by the output plug; the result is stored before the handle is set so the waiting
		/// thread reads it.
		/// </summary>
		private void HandleOutput(TOut data)
		{
			// Keep a record of the received value.
			m_receivedData = data;

			// Allow the posting thread to proceed.
			var waitHandle = GetWaitHandle();
			waitHandle.Set();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the time to wait to receive a response to the output.
		/// </summary>
		/// <value>The time to wait to receive a response to the output.</value>
		[LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
		[DefaultValue(10000)]
		[LocalizedDescription(typeof(TextResources), "LD_FunctionFeatureGroup_Timeout")]
		public int Timeout
		{
			get { return m_timeout; }
			set
			{
				// Zero or negative values are rejected, so WaitOne never waits zero or without
				// limit.
				if (value < 1)
					throw new ArgumentException("The timeout must be at least one millisecond.");
				m_timeout = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether to invoke the function using the thread in which
		/// the group is being executed.
		/// </summary>
		[LocalizedCategory(typeof(TextResources), "Category_Behaviour")]
		[DefaultValue(false)]
		[LocalizedDescription(typeof(TextResources), "LD_FunctionFeatureGroup_InvokeUsingEntryThread")]
		public bool InvokeUsingEntryThread
		{
			get { return m_invokeUsingEntryThread; }
			set { m_invokeUsingEntryThread = value; }
		}

		#endregion

		#region Overridden Abort Implementation

		public override void Abort()
		{
			base.Abort();

			// Release any thread waiting for a response.
			var waitHandle = GetWaitHandle();
			// Releases a blocked InvokeFunction, which then sees Aborted and throws.
			waitHandle.Set();
		}

		#endregion

		#region Overridden Dispose Implementation

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				// The handle exists only if a call or abort created it, so it may be null here.
				var waitHandle = m_waitHandle;

				if (waitHandle != null)
					waitHandle.Dispose();
			}
		}

		#endregion
	}
}
