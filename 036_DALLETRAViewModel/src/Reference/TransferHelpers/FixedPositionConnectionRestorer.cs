/*
 * Reconnects a stored socket and plug, then hands the saved connection number to the reposition
 * callback.
 */
using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
    internal sealed class FixedPositionConnectionRestorer : RepositioningConnectionRestorer
    {
        public FixedPositionConnectionRestorer(ISocket socket, IPlug plug, int connectionNumber, Action<int, IPlug, ISocket> repositionAction)
            : base(repositionAction)
        {
            m_socket = socket;
            m_plug = plug;
            m_connectionNumber = connectionNumber;
        }

        public override void Restore()
        {
            // Connecting must come first, because the callback receives a plug that is already
            // attached to the socket.
            m_socket.Connect(m_plug);
            Reposition(m_connectionNumber, m_plug, m_socket);
        }

        private ISocket m_socket;
        private IPlug m_plug;
        private int m_connectionNumber;
    }
}
