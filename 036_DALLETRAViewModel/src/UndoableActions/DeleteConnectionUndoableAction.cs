using System.Collections.Generic;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.UndoableActions
{
    /// <summary>
    /// An undo/redo action which deletes a connection.
    /// </summary>
    sealed class DeleteConnectionUndoableAction : ConnectionUndoableAction
    {
        /// <summary>
        /// The 0-based index of this connection in the sockets connections list.
        /// </summary>
        readonly int m_connectionNumber;

        /// <summary>
        /// Initializes the undoable action.
        /// </summary>
        /// <param name="connection">The related connection.</param>
        /// <param name="connectionNumber">The 0-based index of this connection in the sockets connections list.</param>
        /// <param name="mediator">The mediator, which is used for discarding.</param>
        public DeleteConnectionUndoableAction(Connection connection, int connectionNumber, IMediator mediator)
            : base(string.Format(TextResources.UndoableAction_DeleteConnection, connection.Plug.UserName, connection.Socket.UserName), connection, mediator)
        {
            // The position is kept so that undo reinserts the connection where it was, keeping the
            // order of the socket's connections the same as before the delete.
            m_connectionNumber = connectionNumber;
        }

        /// <summary>
        /// Redoes the action.
        /// </summary>
        public override void Redo()
        {
            // Redo only disconnects; the connection object is kept so a later undo can reattach
            // it.
            PerformConnectorAction((s, p) => s.Disconnect(p));
        }

        /// <summary>
        /// Undoes the action.
        /// </summary>
        public override void Undo()
        {
            // Reconnecting at the saved index rather than appending; with connections A, B, C and
            // B deleted at index 1, undo gives A, B, C again.
            PerformConnectorAction((s, p) => s.Connect(m_connectionNumber, p));
        }

        /// <summary>
        /// Adds objects that should be released when delete actions are discarded.
        /// </summary>
        /// <param name="list">The list to which objects should be added.</param>
        protected override void AddDeleteActionTargets(IList<object> list)
        {
            base.AddDeleteActionTargets(list);

            // Only a delete action releases its connection on discard, since once the delete can
            // no longer be undone the connection will not be reattached.
            list.Add(Connection);
        }
    }
}
