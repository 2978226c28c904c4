/*
 * Counts nested batches so that grouped work triggers side effects only when the outermost batch
 * begins and ends. Crossing zero raises the high-priority handlers, then the low-priority ones.
 * The public Enter and Exit also start and end a long operation. Actions queued with
 * PerformUniquePostBatchOperation during a batch run once at the final Exit. Execute runs an
 * action through PerformLongOperation inside a batch that does not manage the long operation
 * itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using MEFedMVVM.ViewModelLocator;
using DALLETRA.Common;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// Shared means one instance for all importers, so every caller enters and exits the same
	/// count.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportService(ServiceType.Both, typeof(IBatchManager))]
	internal sealed class BatchManager : LongOperationPerformer, IBatchManager
	{
		private IMediator m_mediator;
		private int m_batchCount;
		/// <summary>
		/// A HashSet drops duplicate delegates. Calling PostBatchReloadBreakpoints three times in
		/// one batch queues ReloadBreakpoints once.
		/// </summary>
		private HashSet<Action> m_uniqueActions = new HashSet<Action>();
		private EventHandler m_lowPriorityHandlers;
		private EventHandler m_highPriorityHandlers;

		#region Construction

		[ImportingConstructor]
		public BatchManager(IMediator mediator)
		{
			ArgumentValidator.CheckForNullReference(mediator, "mediator");
			m_mediator = mediator;
		}

		#endregion

		public void Enter()
		{
			Enter(true);
		}

		private void Enter(bool startLongOp)
		{
			// The post-increment compares the old value, so only the change from 0 to 1 notifies.
			// Going from 1 to 2 only counts.
			if (m_batchCount++ == 0)
			{
				if (startLongOp)
				{
					StartLongOperation();
				}

				OnInBatchChanged();
			}
		}

		public void Exit()
		{
			Exit(true);
		}

		private void Exit(bool stopLongOp)
		{
			// An Exit with no matching Enter is ignored, so the count never goes below zero.
			if (InBatch)
			{
				if (--m_batchCount == 0)
				{
					try
					{
						PerformPostBatchOperations();
					}
					finally
					{
						OnInBatchChanged();

						if (stopLongOp)
						{
							EndLongOperation();
						}
					}
				}
			}
		}

		private void PerformPostBatchOperations()
		{
			try
			{
				foreach (Action action in m_uniqueActions)
				{
					action.Invoke();
				}
			}
			finally
			{
				// The queue is cleared even when an action throws, so actions after the failing
				// one do not run.
				m_uniqueActions.Clear();
			}
		}

		#region IBatchManager Members

		public bool InBatch
		{
			get { return m_batchCount > 0; }
		}

		public void Subscribe(EventHandler handler, bool lowPriority = false)
		{
			if (lowPriority)
			{
				m_lowPriorityHandlers += handler;
			}
			else
			{
				m_highPriorityHandlers += handler;
			}
		}

		public void Unsubscribe(EventHandler handler)
		{
			// Removes the handler from both lists, so callers need not remember which priority
			// they subscribed with.
			m_lowPriorityHandlers -= handler;
			m_highPriorityHandlers -= handler;
		}

		private void OnInBatchChanged()
		{
			OnEvent(m_highPriorityHandlers);
			OnEvent(m_lowPriorityHandlers);
		}

		private void OnEvent(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		public void Execute(Action action)
		{
			Execute(action, null);
		}

		public void Execute(Action action, ILongOperationFeedbackProvider provider)
		{
			PerformLongOperation(delegate
			                     {
				                     try
				                     {
					                     // Passes false so this batch does not start or end a long
					                     // operation of its own, because the action already runs
					                     // inside PerformLongOperation.
					                     Enter(false);
					                     action();
				                     }
				                     finally
				                     {
					                     Exit(false);
				                     }
			                     }, provider);
		}

		public void PerformUniquePostBatchOperation(Action action)
		{
			// Outside a batch the action runs at once instead of being queued.
			if (InBatch)
			{
				m_uniqueActions.Add(action);
			}
			else
			{
				action();
			}
		}

		public void PostBatchReloadBreakpoints()
		{
			PerformUniquePostBatchOperation(ReloadBreakpoints);
		}

		private void ReloadBreakpoints()
		{
			// Tell all active engines to reload the breakpoints.
			m_mediator.NotifyColleagues<object>("ReloadBreakpoints", null);
		}

		#endregion
	}
}
