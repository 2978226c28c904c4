/*
 * Combines interrupt behaviours into a single behaviour whose test passes only when every enabled
 * member's test passes. An empty or all-disabled set therefore passes. Members that report expiry
 * during a test are removed, or swapped in place for their ReplacementBehaviour. The composite
 * itself never reports expiry. Description and both blocking flags consider enabled members only.
 * Add, Remove, Clear, Behaviours and both tests lock on the list itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Server;
using System.Text;

namespace DALLETRA.TransformFramework.InterruptBehaviours
{
	/// <summary>
	/// Represents a composition of 0 or more pause behaviours.
	/// </summary>
	[Serializable]
	[InterruptBehaviour(UserFacing = false)]
	public sealed class CompositePauseBehaviour : InterruptBehaviourBase
	{
		private List<IInterruptBehaviour> m_behaviours = new List<IInterruptBehaviour>();

		public CompositePauseBehaviour()
		{}

		public void Add(IInterruptBehaviour behaviour)
		{
			// Null is ignored, and duplicates are allowed.
			if (behaviour != null)
			lock (m_behaviours) m_behaviours.Add(behaviour);
		}

		public void Remove(IInterruptBehaviour behaviour)
		{
			lock (m_behaviours) m_behaviours.Remove(behaviour);
		}

		public void Clear()
		{
			lock (m_behaviours) m_behaviours.Clear();
		}

		/// <summary>
		/// The copy lets callers iterate without holding the lock.
		/// </summary>
		public IInterruptBehaviour[] Behaviours
		{
			// return a copy of behaviours:
			get {lock(m_behaviours) return m_behaviours.ToArray();}
		}

		protected override bool TestInternal(out bool expired)
		{
			expired = false;

			bool testResult = true;

			lock (m_behaviours)
			{
				// The snapshot lets RemoveOrReplace edit m_behaviours during the loop without
				// breaking enumeration.
				IInterruptBehaviour[] enabledBehaviours = EnabledBehaviours;

				foreach (IInterruptBehaviour behaviour in enabledBehaviours)
				{
					bool expire;

					// The &= operator does not short-circuit, so every enabled member is tested
					// and can expire. For example, results true, false and true give false after
					// all three calls.
					testResult &= behaviour.Test(out expire);

					if (expire) RemoveOrReplace(behaviour);
				}
			}

			return testResult;
		}

		protected override bool TestInternal<T>(T data, out bool expired)
		{
			expired = false;

			bool testResult = true;

			lock (m_behaviours)
			{
				IInterruptBehaviour[] enabledBehaviours = EnabledBehaviours;

				foreach (IInterruptBehaviour behaviour in enabledBehaviours)
				{
					bool expire;

					testResult &= behaviour.Test(data, out expire);

					if (expire) RemoveOrReplace(behaviour);
				}
			}

			return testResult;
		}

		/// <summary>
		/// Runs under the lock taken by TestInternal. The replacement keeps the member's position;
		/// with duplicates, IndexOf picks the first occurrence.
		/// </summary>
		private void RemoveOrReplace(IInterruptBehaviour behaviour)
		{
			IInterruptBehaviour replacementBehaviour = behaviour.ReplacementBehaviour;

			if (replacementBehaviour == null)
				m_behaviours.Remove(behaviour);
			else
			{
				int index = m_behaviours.IndexOf(behaviour);

				m_behaviours[index] = replacementBehaviour;
			}
		}

		private IInterruptBehaviour[] EnabledBehaviours
		{
			get { return m_behaviours.Where(b => b.Enabled).ToArray(); }
		}

		public override string Description
		{
			get
			{
				string compositeDescription;

				IInterruptBehaviour[] enabledBehaviours = EnabledBehaviours;

				// The never-block check wins over always-block. For an empty set, Any gives false
				// and All gives true, so the result is the "Always" text.
				if (AtLeaseOneBehaviourWillNeverBlockWhenEnabled(enabledBehaviours))
				{
					compositeDescription = TextResources.InterruptBehaviourDescription_Never;
				}
				else if (AllBehavioursWillAlwaysBlockWhenEnabled(enabledBehaviours))
				{
					compositeDescription = TextResources.InterruptBehaviourDescription_Always;
				}
				else
				{
					compositeDescription = BuildDescription(enabledBehaviours);
				}
				return compositeDescription;
			}
		}

		private static string BuildDescription(IInterruptBehaviour[] behaviours)
		{
			// Reached only when some member is neither never- nor always-blocking, so at least one
			// member remains and behaviours[length - 1] is valid. Descriptions A, B and C join as
			// "A and B and C", using the localized word for "and".
			behaviours = behaviours.Where(b => !b.WillAlwaysBlockWhenEnabled).ToArray();

			int length = behaviours.Length;

			StringBuilder sb = new StringBuilder();

			string and = TextResources.InterruptBehaviourDescription_And;

			for (int i = 0; i < length - 1; ++i)
				sb.Append(String.Format("{0} {1} ", behaviours[i].Description, and));

			sb.Append(behaviours[length - 1].Description);

			return sb.ToString();
		}

		public override bool WillAlwaysBlockWhenEnabled
		{
			get
			{
				IInterruptBehaviour[] enabledBehaviours = EnabledBehaviours;

				return AllBehavioursWillAlwaysBlockWhenEnabled(enabledBehaviours);
			}
		}

		public override bool WillNeverBlockWhenEnabled
		{
			get
			{
				IInterruptBehaviour[] enabledBehaviours = EnabledBehaviours;

				return AtLeaseOneBehaviourWillNeverBlockWhenEnabled(enabledBehaviours);
			}
		}

		private bool AtLeaseOneBehaviourWillNeverBlockWhenEnabled(IInterruptBehaviour[] enabledBehaviours)
		{
			return enabledBehaviours.Any(b => b.WillNeverBlockWhenEnabled);
		}

		private bool AllBehavioursWillAlwaysBlockWhenEnabled(IInterruptBehaviour[] enabledBehaviours)
		{
			return enabledBehaviours.All(b => b.WillAlwaysBlockWhenEnabled);
		}
	}
}
