/*
 * Inner connector visual for a socket. Its breakpoint status and blocking state are read from a
 * SocketVisualViewModelCore built from this view model, the batch manager and the mediator. Two
 * public methods raise property-change notifications for those two properties, since their values
 * live in the core. On discard the core is discarded before the base class unsubscribes and clears
 * the model.
 */
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

using DALLETRA.ViewModel.Reference;
using DALLETRA.ViewModel.Services.Contracts;


namespace DALLETRA.ViewModel.Visuals
{
	public abstract class InnerSocketVisualViewModel : InnerConnectorVisualViewModel, ISocketVisualViewModel
	{
		private SocketVisualViewModelCore m_core;

		protected IBatchManager BatchManager { get; private set; }

		#region Property Changed Handlers

		public void BreakpointStatusPropertyChanged()
		{
			OnPropertyChanged(() => BreakpointStatus);
		}

		public void IsBlockingPropertyChanged()
		{
			OnPropertyChanged(() => IsBlocking);
		}

		#endregion

		#region Construction and Initialisation

		internal InnerSocketVisualViewModel(ISocket socket, IUndoableActionAdder adder, IMediator mediator,
			IBatchManager manager)
			: base(socket, adder, mediator)
		{
			BatchManager = manager;
			m_core = new SocketVisualViewModelCore(this, manager, mediator);
		}

		internal ISocket Socket { get { return Model as ISocket; } }

		ISocket ISocketVisualViewModel.Socket { get { return Socket; } }

		protected override void OnDiscarding()
		{
			// The core is discarded first, while Socket still resolves, because base.OnDiscarding
			// clears Model.
			m_core.Discard();
			base.OnDiscarding();
		}

		#endregion

		#region Breakpoints

		public InterruptBehaviourStatus BreakpointStatus
		{
			get
			{
				return m_core.BreakpointStatus;
			}
		}

		#endregion

		#region IsBlocking

		public bool IsBlocking
		{
			get
			{
				return m_core.IsBlocking;
			}
		}

		#endregion
	}
}
