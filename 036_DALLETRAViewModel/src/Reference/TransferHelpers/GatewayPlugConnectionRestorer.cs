/*
 * Moves every socket connection of a gateway plug onto a target plug while keeping each socket's
 * position. For each socket it reads where the gateway plug sits, connects the target plug, then
 * passes that position to the repositioning callback through the base class's Reposition.
 */
namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
    using System;
    using DALLETRA.TransformFramework.Server;

    internal sealed class GatewayPlugConnectionRestorer : RepositioningConnectionRestorer
    {
        private IPlug m_targetPlug;
        private IPlug m_gatewayPlug;

        public GatewayPlugConnectionRestorer(IPlug targetPlug, IPlug gatewayPlug, Action<int, IPlug, ISocket> repositionAction) : 
            base(repositionAction)
        {
            m_targetPlug = targetPlug;
            m_gatewayPlug = gatewayPlug;
        }

        public override void Restore()
        {
            ISocket[] sockets = m_gatewayPlug.GetSockets();

            foreach (var socket in sockets)
            {
                // Read before Connect, so the gateway plug's original position is captured.
                int position = socket.GetPosition(m_gatewayPlug);
                socket.Connect(m_targetPlug);
                Reposition(position, m_targetPlug, socket);
            }
        }
    }
}
