using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Connections;

namespace DALLETRA.ViewModel.UndoableActions
{
    /// <summary>
    /// An undo/redo action which creates a connection.
    /// </summary>
    sealed class CreateConnectionUndoableAction : ConnectionUndoableAction
    {
        /// <summary>
        /// Initializes the undoable action.
        /// </summary>
        /// <param name="connection">The related connection.</param>
        /// <param name="mediator">The mediator, which is used for discarding.</param>
        public CreateConnectionUndoableAction(Connection connection, IMediator mediator)
            : base(string.Format(TextResources.UndoableAction_CreateConnection, connection.Plug.UserName, connection.Socket.UserName), connection, mediator)
        {
        }
        
        /// <summary>
        /// Redoes the action.
        /// </summary>
        public override void Redo()
        {
            // Redo connects without an index, unlike the delete's undo, which restores a saved
            // position.
            PerformConnectorAction((s, p) => s.Connect(p));
        }

        /// <summary>
        /// Undoes the action.
        /// </summary>
        public override void Undo()
        {
            // Undo of a creation is a plain disconnect; the connection is not handed on for
            // release.
            PerformConnectorAction((s, p) => s.Disconnect(p));
        }
    }
}
