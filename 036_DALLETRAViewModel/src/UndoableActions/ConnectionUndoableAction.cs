using System;
using DALLETRA.Common;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.TransformFramework.Connections;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.UndoableActions
{
    /// <summary>
    /// Base class for connection undo/redo actions, which keeps a reference to the connection associated with those actions.
    /// </summary>
    abstract class ConnectionUndoableAction : MediatorDiscardableUndoableAction
    {
        /// <summary>
        /// Initializes the undoable action.
        /// </summary>
        /// <param name="name">The readable name of the undoable action.</param>
        /// <param name="connection">The related connection.</param>
        /// <param name="mediator">The mediator, which is used for discarding.</param>
        protected ConnectionUndoableAction(string name, Connection connection, IMediator mediator)
            : base(name, mediator)
        {
            // A null connection is not rejected here, but PerformConnectorAction reads its Socket
            // and Plug.
            Connection = connection;
        }

        /// <summary>
        /// Gets the related connection.
        /// </summary>
        public Connection Connection
        {
            get;
            private set;
        }

        /// <summary>
        /// Performs an action on the sockets and plugs of the <see cref="Connection"/>.
        /// </summary>
        protected void PerformConnectorAction(Action<ISocket, IPlug> action)
        {
            ISocket socket = Connection.Socket;
            IPlug plug = Connection.Plug;
            // If either end is missing the action silently does nothing, so undo and redo never
            // throw for a half-detached connection.
            if (socket != null && plug != null)
            {
                action(socket, plug);
            }
        }
    }
}
