using System;
using DALLETRA.Events;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{
	/// <summary>
	/// Listens to a socket from outside the feature graph: a private plug of type
	/// <typeparamref name="T"/> is connected to the socket, and the handler receives each value
	/// the socket sends, converted to <typeparamref name="T"/>. <see cref="Close"/> disconnects the
	/// plug again.
	/// </summary>
	/// <typeparam name="T">The type the handler receives.</typeparam>
	public sealed class SocketDataHandler<T> : IDisposable
	{
		private static readonly string s_plugName = "Handler";

		private readonly ISocket m_socket;
		private readonly IDataPlug<T> m_plug;

		public SocketDataHandler(ISocket socket, GenericEventHandler<T> handler)
		{
			if (socket == null)
				throw new ArgumentNullException("socket");
			if (handler == null)
				throw new ArgumentNullException("handler");

			m_socket = socket;
			m_plug = new DataPlug<T>(s_plugName, handler);
			// A socket whose data cannot be converted to T refuses the plug; IsOperable then
			// reports false.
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
