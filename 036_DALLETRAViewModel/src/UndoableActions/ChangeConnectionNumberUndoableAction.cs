using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Server;
using TextResources = DALLETRA.Resources.TextResources;

namespace DALLETRA.ViewModel.UndoableActions
{
	/// <summary>
	/// A undoable action that notifies the UI that the connection number has changed.
	/// </summary>
	internal sealed class ChangeConnectionNumberUndoableAction : PropertyGridRefreshingUndoableAction
	{
		private ISocket m_socket;
		private int m_fromPos;
		private int m_toPos;

		/// <summary>
		/// Constructs a new instance of the ChangeConnectionNumberUndoableAction class.
		/// </summary>
		public ChangeConnectionNumberUndoableAction(ISocket socket, int fromPos, int toPos, IMediator mediator)
			: base(TextResources.UndoableAction_ChangeConnectionNumber, mediator)
		{
			m_socket = socket;
			m_fromPos = fromPos;
			m_toPos = toPos;
		}

		/// <summary>
		/// Overriden to perform a move plug on m_socket.
		/// </summary>
		protected override void RedoInternal()
		{
			// Redo and undo swap the same pair of positions, so undoing depends on the socket
			// being in the state redo left it in.
			m_socket.MovePlug(m_fromPos, m_toPos); 
		}

		/// <summary>
		/// Overriden to perform a move plug on m_socket.
		/// </summary>
		protected override void UndoInternal()
		{
			// This reverses the redo move by going from the target position back to the source
			// position.
			m_socket.MovePlug(m_toPos, m_fromPos);
		}
	}
}
