/*
 * Wraps another interrupt behaviour so that its blocking tests, description and blocking flags are
 * used unchanged, while a separate replacement behaviour is recorded through the base
 * ReplacementBehaviour property.
 */
using System;
using System.ComponentModel.Design;

using DALLETRA.Common;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.InterruptBehaviours
{
	[Serializable]
	[InterruptBehaviour(UserFacing = false)]
	public sealed class AdaptedInterruptBehaviour : InterruptBehaviourBase
	{
		private IInterruptBehaviour m_testBehaviour;

		public AdaptedInterruptBehaviour(IInterruptBehaviour testBehaviour, IInterruptBehaviour replacementBehaviour)
		{
			// The test behaviour must not be null; the replacement is stored without a null check
			// here.
			ArgumentValidator.CheckForNullReference(testBehaviour, "testBehaviour");

			m_testBehaviour = testBehaviour;
			ReplacementBehaviour = replacementBehaviour;
		}

		protected override bool TestInternal(out bool expired)
		{
			return m_testBehaviour.Test(out expired);
		}

		protected override bool TestInternal<T>(T data, out bool expired)
		{
			return m_testBehaviour.Test(data, out expired);
		}

		public override string Description
		{
			get
			{
				// Description is the wrapped behaviour's ToString text.
				return m_testBehaviour.ToString();
			}
		}

		public override bool WillAlwaysBlockWhenEnabled
		{
			get
			{
				return m_testBehaviour.WillAlwaysBlockWhenEnabled;
			}
		}

		public override bool WillNeverBlockWhenEnabled
		{
			get
			{
				return m_testBehaviour.WillNeverBlockWhenEnabled;
			}
		}
	}
}
