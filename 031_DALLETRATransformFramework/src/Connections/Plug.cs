/*
 * Keeps a plug's own lock-guarded list of connected sockets and leaves the connection rules to the
 * socket: each connect or disconnect updates the list under SyncLock, then calls the matching
 * socket method and returns its result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{
	[Serializable]
	public abstract class Plug : Connector, IPlug
	{
		#region - Private Fields -

		[StateSignature(true)]
		private List<ISocket> m_connectedSockets = new List<ISocket>();

		#endregion - Private Fields -

		#region - Construction Operations -

		protected Plug(string name)
			: base(name)
		{
		}

		protected Plug(string name, string userName)
			: base(name, userName)
		{
		}

		#endregion - Construction Operations -

		#region - IPlug Members -

		#region - Public Instance Properties -

		public bool CanConnect(ISocket socket)
		{
			return socket.CanConnect(this);
		}

		public CanConnectResult GetCanConnectResult(ISocket socket)
		{
			return socket.GetCanConnectResult(this);
		}

		public bool Connect(ISocket socket)
		{
			lock (SyncLock)
			{
				// The socket is listed only if it reports it can connect, and never twice;
				// socket.Connect below runs outside the lock either way.
				if (CanConnect(socket))
				{
					if (!m_connectedSockets.Contains(socket))
						m_connectedSockets.Add(socket);
				}
			}
			return socket.Connect(this);
		}

		public ISocket[] GetSockets()
		{
			ISocket[] sockets;
			lock (SyncLock)
			{
				sockets = m_connectedSockets.ToArray();
			}
			return sockets;
		}

		public bool Disconnect(ISocket socket)
		{
			lock (SyncLock)
			{
				m_connectedSockets.Remove(socket);
			}
			return socket.Disconnect(this);
		}

		public ISocket[] Disconnect()
		{
			ISocket[] sockets;
			lock (SyncLock)
			{
				// A snapshot is walked because Disconnect(socket) removes from the list; the
				// nested lock is re-entrant on the same thread.
				sockets = m_connectedSockets.ToArray();

				foreach (ISocket socket in sockets)
					Disconnect(socket);

				m_connectedSockets.Clear();
			}
			return sockets;

		}

		#endregion - Public Instance Properties -

		#endregion - IPlug Members -
	}
}
