/*
 * Restorer base that stores a caller-supplied callback and lets subclasses invoke it with a
 * connection number, plug and socket.
 */
using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
    internal abstract class RepositioningConnectionRestorer : ConnectionRestorer
    {
        private Action<int, IPlug, ISocket> m_repositionAction;

        protected RepositioningConnectionRestorer(Action<int, IPlug, ISocket> repositionAction)
        {
            m_repositionAction = repositionAction;
        }

        protected void Reposition(int connectionNumber, IPlug plug, ISocket socket)
        {
            // Calls the callback passed to the constructor, with the arguments unchanged.
            m_repositionAction(connectionNumber, plug, socket);
        }
    }
}
