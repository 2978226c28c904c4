using System.Collections.Generic;
using System.ComponentModel.Composition;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// A concrete implementation of a paused thread monitor which keeps track of <see cref="IInterruptible"/> instances which block.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportService(ServiceType.Runtime, typeof(IPausedThreadMonitor))]
	internal sealed class PausedThreadMonitor : IPausedThreadMonitor
	{
		/// <summary>
		/// A set ignores repeated blocking notices for the same interruptible, and removing one
		/// that is not present does nothing.
		/// </summary>
		private HashSet<IInterruptible> m_blockingInterruptibles = new HashSet<IInterruptible>();

		/// <summary>
		/// Constructs an instance of a PausedThreadMonitor.
		/// </summary>
		/// <exception cref="System.ArgumentNullException"><paramref name="mediator"/> is <see langword="null" />.</exception>
		/// <param name="mediator">The mediator.</param>
		[ImportingConstructor]
		public PausedThreadMonitor(IMediator mediator)
		{
			ArgumentValidator.CheckForNullReference(mediator, "mediator");

			// When a run ends, every interruptible is released together, so any blocking state
			// does not carry into the next run.
			mediator.RegisterHandler<bool>("ProjectRunning", ClearBlockingInterruptiblesIfNecessary);
			mediator.RegisterHandler<IInterruptible>("InterruptibleBlocking", AddBlockingInterruptible);
			mediator.RegisterHandler<IInterruptible>("InterruptibleNotBlocking", RemoveBlockingInterruptible);
		}

		private void ClearBlockingInterruptiblesIfNecessary(bool isRunning)
		{
			if (!isRunning)
				m_blockingInterruptibles.Clear();
		}

		private void AddBlockingInterruptible(IInterruptible interruptible)
		{
			m_blockingInterruptibles.Add(interruptible);
		}

		private void RemoveBlockingInterruptible(IInterruptible interruptible)
		{
			m_blockingInterruptibles.Remove(interruptible);
		}

		/// <summary>
		/// Gets a value indicating whether the specified interruptible is blocking.
		/// </summary>
		/// <param name="interruptible">The specified interruptible.</param>
		/// <returns> <see langword="true"/> if the specified interruptible is blocking; otherwise, <see langword="false"/></returns>
		public bool IsBlocking(IInterruptible interruptible)
		{
			// Only interruptibles reported as blocking during the current run are counted; the set
			// is emptied once the project stops running.
			return m_blockingInterruptibles.Contains(interruptible);
		}
	}
}
