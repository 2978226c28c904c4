using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.TransformFramework.InterruptBehaviours;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
	/// Defines a base class for features that display busy status when processing requests.
    /// </summary>
	[Serializable]
	public abstract class BusyCoordinator : AbortableConnectorHost
    {
		#region Ctors

		/// <summary>
		/// Constructs an instance the <see cref="BusyCoordinator"/> class.
		/// </summary>
		protected BusyCoordinator()
		{ }

		/// <summary>
		/// Constructs an instance the <see cref="BusyCoordinator"/> class.
		/// </summary>
		/// <param name="name">The name of the instance.</param>
		protected BusyCoordinator(String name)
			: base(name)
		{ }

		#endregion

		#region Overrides of ConnectorHost

		/// <summary>
		/// Adds the intercepts to be used by this instance.
		/// </summary>
		/// <param name="intercepts">The list of intercepts to which the
		/// new intercepts should be added.</param>
		protected override void AddIntercepts(IList<IIntercept> intercepts)
		{
			base.AddIntercepts(intercepts);

			// Base intercepts are added first; this intercept wraps every received input with busy
			// tracking.
			intercepts.Add(new FeatureBusyIntercept(this));
		}

		/// <summary>
		/// Intercept for setting the Busy indicator while inputs are being processed.
		/// </summary>
		[Serializable]
		protected sealed class FeatureBusyIntercept : InterceptBase<BusyCoordinator>
		{
			#region Fields (IsThreadSafe, IsThreadSafe)

			/// <summary>
			/// Used for incrementing/decrementing the input queue counts.
			/// </summary>
			/// <remarks>Use Interlocked.Increment/Interlocked.Decrement to modify this in order to
			/// ensure that you are obtaining thread-safe variable concurrency.</remarks>
			[NonSerialized]
			private Int32 m_processingInputCount;

			#endregion

			#region IIntercept Members (some are IsThreadSafe, IsThreadSafe)

			/// <summary>
			/// Constructs a new instance of <see cref="FeatureBusyIntercept"/>.
			/// </summary>
			/// <param name="bc">The <see cref="BusyCoordinator"/> which
			/// the created <see cref="FeatureBusyIntercept"/> belongs to.</param>
			public FeatureBusyIntercept(BusyCoordinator bc)
			{
				// One intercept per coordinator; Target is the instance whose Busy flag is set.
				this.Target = bc;
			}

			/// <summary>
			/// Intercepts action1 handler and marks the target as busy while
			/// the action runs.
			/// </summary>
			/// <param name="action">
			/// An action to be intercepted perform action1.
			/// </param>
			protected override void Receive1(CascadingAction action)
			{
				try
				{
					// The increment is inside try, so the decrement in finally runs even when the
					// action throws and the count stays balanced.
					IncrementProcessingInputCount();
					action.Invoke();
				}
				finally
				{
					DecrementProcessingInputCount();
				}
			}

			/// <summary>
			/// Intercepts action2 handler and marks the target as busy while
			/// the action runs.
			/// </summary>
			/// <typeparam name="T">Type of data sent to the action.</typeparam>
			/// <param name="action">
			/// An action to be intercepted to perform action2.
			/// </param>
			/// <param name="data">Data from the target-specific event.</param>
			protected override void Receive2<T>(
				CascadingAction<T> action, T data)
			{
				try
				{
					IncrementProcessingInputCount();
					// Same balanced increment and decrement as Receive1, carrying one data value.
					action.Invoke(data);
				}
				finally
				{
					DecrementProcessingInputCount();
				}
			}

			/// <summary>
			/// Intercepts action3 handler and marks the target as busy while
			/// the action runs.
			/// </summary>
			/// <typeparam name="T1">Type of data1 sent to the action.</typeparam>
			/// <typeparam name="T2">Type of data2 sent to the action.</typeparam>
			/// <param name="action">
			/// An action to be intercepted to perform action3.
			/// </param>
			/// <param name="data1">Data1 from the target-specific event.</param>
			/// <param name="data2">Data2 from the target-specific event.</param>
			protected override void Receive3<T1, T2>(
				CascadingAction<T1, T2> action, T1 data1, T2 data2)
			{
				try
				{
					IncrementProcessingInputCount();
					// Same balanced increment and decrement, carrying two data values.
					action.Invoke(data1, data2);
				}
				finally
				{
					DecrementProcessingInputCount();
				}
			}

			#endregion

			#region Private methods (IsThreadSafe)

			/// <summary>
			/// Increments the count of inputs currently being processed, and sets the busy flag.
			/// </summary>
			private void IncrementProcessingInputCount()
			{
				// Increment Input Count.
				Interlocked.Increment(ref m_processingInputCount);

				// Busy is set on every entry, including nested or concurrent ones; it is cleared
				// only when the last one leaves.
				SetBusy(true);
			}

			/// <summary>
			/// Decrements the count of inputs currently being processed.
			/// </summary>
			private void DecrementProcessingInputCount()
			{
				// Decrement Input Count
				Int32 count = Interlocked.Decrement(ref m_processingInputCount);

				// Only the transition to zero clears Busy. If another input starts between the
				// decrement and this set, its true can be overwritten by this false.
				if (count == 0)
					SetBusy(false);
			}

			/// <summary>
			/// Sets the busy flag of the target BusyCoordinator object.
			/// </summary>
			/// <param name="busy">Value for the target's Busy flag.</param>
			private void SetBusy(Boolean busy)
			{
				// Ensuring a target exists.
				BusyCoordinator target = Target;

				// Target is copied to a local so a concurrent change cannot null it between the
				// check and the use.
				if (target != null)
				{
					target.Busy = busy;
				}
			}

			#endregion
		}

		#endregion
    }
}
