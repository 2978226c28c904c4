/*
 * Reconnects to a target socket every plug that is currently attached to a gateway socket. The two
 * sockets are given at construction, and nothing happens until Restore is called.
 */
using System.Diagnostics.CodeAnalysis;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.ViewModel.Reference.TransferHelpers
{
	internal sealed class GatewaySocketConnectionRestorer : ConnectionRestorer
	{
		private ISocket m_targetSocket;

		//Used for transferral
		private ISocket m_gatewaySocket;

		public GatewaySocketConnectionRestorer(ISocket targetSocket, ISocket gatewaySocket)
		{
			m_targetSocket = targetSocket;
			m_gatewaySocket = gatewaySocket;
		}

		public override void Restore()
		{
			// Plugs are read when Restore runs, not at construction. An empty array leaves the
			// target socket unchanged.
			IPlug[] plugsToReconnect = m_gatewaySocket.GetPlugs();
			foreach (IPlug plug in plugsToReconnect)
			{
				m_targetSocket.Connect(plug);
			}
		}
	}
}
