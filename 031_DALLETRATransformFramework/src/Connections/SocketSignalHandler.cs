using System;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{
	/// <summary>
	/// Listens to a socket from outside the feature graph: a private plug is connected to the
	/// socket, and the handler is called each time the socket sends. <see cref="Close"/> disconnects
	/// the plug again.
	/// </summary>
	public sealed class SocketSignalHandler : IDisposable
	{
		private static readonly string s_plugName = "Handler";

		private readonly ISocket m_socket;
		private readonly ISignalPlug m_plug;

		public SocketSignalHandler(ISocket socket, GenericEventHandler handler)
		{
			if (socket == null)
				throw new ArgumentNullException("socket");
			if (handler == null)
				throw new ArgumentNullException("handler");

			m_socket = socket;
			m_plug = new SignalPlug(s_plugName, handler);
			m_socket.Connect(m_plug);
		}

		/// <summary>
		/// Gets whether the private plug is connected, so that the handler will be called.
		/// </summary>
		public bool IsOperable
		{
			get { return m_socket.GetPosition(m_plug) != -1; }
		}

		/// <summary>
		/// Disconnects from the socket; the handler is not called again.
		/// </summary>
		public void Close()
		{
			m_socket.Disconnect(m_plug);
		}

		public void Dispose()
		{
			Close();
		}
	}
}
