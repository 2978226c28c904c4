using System;
using System.ComponentModel;
using System.Threading;
using DALLETRA.Common.Attributes;
using DALLETRA.Extensions;
using DALLETRA.Resources;
using System.Reflection;

namespace DALLETRA.TransformFramework.InterruptBehaviours
{
	/// <summary>
	/// This interrupt behaviour causes the simulation to pause in the case that the number of times
	/// the interrupt is hit matches the specified criterion.
	/// </summary>
	[InterruptBehaviour(typeof(TextResources), "IB_DisplayName_HitCountPauseBehaviour",
	"IB_Desc_HitCountPauseBehaviour")]
	[Serializable]
	public class HitCountPauseBehaviour : InterruptBehaviourBase
	{
		/// <summary>
		/// The count is not serialized, so a deserialized instance starts counting from zero again.
		/// </summary>
		[NonSerialized]
		private int m_hitCount;

		private int m_hitCountThreshold = 1;

		/// <summary>
		/// Initializes a new instance of a <see cref="HitCountPauseBehaviour"/>.
		/// </summary>
		public HitCountPauseBehaviour()
		{

		}

		/// <summary>
		/// Represents different schemes for when the interrupt should trigger, that involve
		/// keeping a count of the number of times the interrupt has been hit.
		/// </summary>
		public enum HitCountMode
		{
			/// <summary>
			/// Always interrupt.
			/// </summary>
			Always = 0,
			/// <summary>
			/// Interrupt only when the number of hits equals the threshold.
			/// </summary>
			Equal,
			/// <summary>
			/// Interrupt only when the number of hits is a multiple of the threshold.
			/// </summary>
			MultipleOf,
			/// <summary>
			/// Interrupt when the number of hits is greater than, or equal to, the threshold.
			/// </summary>
			GreaterThanOrEqual,
		}
		
		/// <summary>
		/// Gets the count of the number of times the interrupt behaviour has been requested.
		/// </summary>
		[Browsable(false)]
		public int HitCount
		{
			get
			{
				return m_hitCount;
			}
		}

		/// <summary>
		/// Gets/sets the number of times the interrupt behaviour must be requested before
		/// the interrupt triggers. This setting is only used when the HitCountCondition is
		/// anything besides Always.
		/// </summary>
		[DefaultValue(1)]
		[LocalizedDescription(typeof(TextResources), "LD_HitCountPauseBehaviour_HitCountThreshold")]
		public int HitCountThreshold
		{
			get
			{
				return m_hitCountThreshold;
			}
			set
			{
				// Values of zero or below are silently ignored. This keeps the MultipleOf modulo
				// from dividing by zero.
				if (value > 0)
				{
					m_hitCountThreshold = value;
				}
			}
		}

		/// <summary>
		/// Increments the hit count and tests it against the threshold.
		/// </summary>
		/// <returns>Whether the hit count criterion has been met.</returns>
		private bool IncrementAndTestThreshold()
		{
			// Increment and get the current hit count.
			int currentCount = Interlocked.Increment(ref m_hitCount);

			// The threshold is read once, so one evaluation uses a consistent value even if it is
			// changed concurrently.
			int threshold = this.HitCountThreshold;

			switch (HitCountCondition)
			{
				case HitCountMode.Always:
					return true;
				case HitCountMode.Equal:
					return currentCount == threshold;
				case HitCountMode.MultipleOf:
					// Example with threshold 3: hits 3, 6, 9 interrupt and the others do not.
					return (currentCount % threshold) == 0;
				case HitCountMode.GreaterThanOrEqual:
					// Once the threshold is reached, every later hit interrupts, because the count
					// only grows.
					return currentCount >= threshold;
				default:
					// Undefined enum values never interrupt; WillNeverBlockWhenEnabled reports
					// exactly this case.
					return false;
			}
		}

		/// <summary>
		/// Gets/sets the mode to determine whether to break, depending on how many times this
		/// behaviour has been activated since the simulation was started.
		/// </summary>
		[LocalizedDescription(typeof(TextResources), "LD_HitCountPauseBehaviour_HitCountCondition")]
		[DefaultValue(HitCountMode.Always)]
		public HitCountMode HitCountCondition
		{
			get;
			set;
		}

		/// <summary>
		/// Checks whether the interrupt condition has been met.
		/// </summary>
		/// <returns><b>true</b> if the interrupt condition has been met;
		/// otherwise <b>false</b>.</returns>
		protected override bool TestInternal(out bool expired)
		{
			expired = false;
			// Every test increments the count, whether or not it interrupts; the behaviour never
			// reports itself as expired.
			return IncrementAndTestThreshold();
		}

		/// <summary>
		/// Checks whether the interrupt condition has been met.
		/// </summary>
		/// <returns><b>true</b> if the interrupt condition has been met;
		/// otherwise <b>false</b>.</returns>
		protected override bool TestInternal<T>(T data, out bool expired)
		{
			return TestInternal(out expired);
		}

		/// <summary>
		/// Gets a human-readable description of the interrupt behaviour.
		/// </summary>
		public override string Description
		{
			get
			{
				int threshold = HitCountThreshold;

				switch (HitCountCondition)
				{
					case HitCountMode.Always:
						return TextResources.InterruptBehaviourDescription_Always;
					case HitCountMode.Equal:
						return String.Format("{0} {1}",
							TextResources.InterruptBehaviourDescription_HitCountEquals, threshold);
					case HitCountMode.MultipleOf:
						return String.Format("{0} {1}",
							TextResources.InterruptBehaviourDescription_HitCountMultipleOf, threshold);
					case HitCountMode.GreaterThanOrEqual:
						return String.Format("{0} {1}",
							TextResources.InterruptBehaviourDescription_HitCountGTE, threshold);
					default:
						return TextResources.InterruptBehaviourDescription_Never;
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance will always cause an interrupt to occur.
		/// </summary>
		/// <remarks>If this property is <b>true</b> then
		/// this instance will always cause a blockage; otherwise
		/// <b>false</b> is returned. </remarks>
		public override bool WillAlwaysBlockWhenEnabled
		{
			get { return HitCountCondition == HitCountMode.Always; }
		}

		/// <summary>
		/// Gets a value indicating whether this instance can never block.
		/// </summary>
		/// <value>
		/// <para><b>true</b>, if the instance will never block; otherwise, <b>false</b>.
		/// </para>
		/// </value>
		public override bool WillNeverBlockWhenEnabled
		{
			// Only undefined mode values are guaranteed never to block. Equal can also stop
			// blocking once its hit count is passed, but that case is not reported here.
			get { return !Enum.IsDefined(typeof(HitCountMode), HitCountCondition); }
		}
	}
}
