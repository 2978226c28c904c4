using System;
using System.Linq;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections.Utilities
{
	/// <summary>
	/// Defines extension methods which are applicable to an <see cref="IConnector"/> object.
	/// </summary>
	public static class ConnectorExtensions
	{
		/// <summary>
		/// Connects this <see cref="IConnector"/> to another <see cref="IConnector"/> (the parameters
		/// may be specified in either order).
		/// </summary>
		/// <param name="connector">An <see cref="IConnector"/>.</param>
		/// <param name="other">An <see cref="IConnector"/>.</param>
		/// <returns>
		/// <b>true</b>, if the <see cref="IConnector"/>s were connected successfully;
		/// otherwise <b>false</b>.
		/// </returns>
		/// <remarks>
		/// This method succeeds only if the parameters are both <see cref="IConnector"/>s but not the
		/// same type i.e. an <see cref="ISocket"/> and <see cref="IPlug"/>.
		/// </remarks>
		public static bool Connect(this IConnector connector, IConnector other)
		{
			return PerformConnectorAction(connector, other, (s, p) => s.Connect(p));
		}

		/// <summary>
		/// Disconnects this <see cref="IConnector"/> from the specified one (the parameters
		/// may be specified in either order).
		/// </summary>
		/// <param name="connector">An <see cref="IConnector"/>.</param>
		/// <param name="other">An <see cref="IConnector"/>.</param>
		/// <returns>
		/// <b>true</b>, if the <see cref="IConnector"/>s were disconnected successfully;
		/// otherwise <b>false</b>.
		/// </returns>
		/// <remarks>
		/// This method succeeds only if the parameters are both <see cref="IConnector"/>s but not the
		/// same type i.e. an <see cref="ISocket"/> and <see cref="IPlug"/>.
		/// </remarks>
		public static bool Disconnect(this IConnector connector, IConnector other)
		{
			return PerformConnectorAction(connector, other, (s, p) => s.Disconnect(p));
		}

		/// <summary>
		/// Attempts to perform the specified function on the specified connector and other
		/// connector i.e. initiating a connection or disconnection. In the case  of success,
		/// <b>true</b> is returned; otherwise <b>false</b> is returned.
		/// </summary>
		/// <param name="connector">An <see cref="IConnector"/> perform the specified function
		/// between.</param>
		/// <param name="other">An <see cref="IConnector"/> perform the specified function
		/// between.</param>
		/// <param name="function">A function to perform.</param>
		/// <returns><b>true</b>, if the function was initiated; otherwise returns <b>false</b>.
		/// </returns>
		private static bool PerformConnectorAction(IConnector connector, IConnector other,
			Func<ISocket, IPlug, bool> function)
		{
			// The first attempt treats the receiver as the socket and the argument as the plug;
			// the second swaps the roles, which is what lets callers pass the pair in either
			// order.
			ISocket socket = connector as ISocket;
			IPlug plug = other as IPlug;

			if (socket != null && plug != null)
			{
				return function(socket, plug);
			}
			else
			{
				// Reached when either cast failed. Two sockets, two plugs, a null or any
				// non-socket/plug connector all fail here, so the function is never invoked and
				// false is returned.
				socket = other as ISocket;
				plug = connector as IPlug;
				return (socket != null && plug != null) ? function(socket, plug) : false;
			}
		}

		/// <summary>
		/// Disconnects all connections for this <see cref="IConnector"/>.
		/// </summary>
		/// <param name="connector">An <see cref="IConnector"/> from which to remove all connections
		/// from.</param>
		/// <returns>If this instance is an <see cref="ISocket"/> then all <see cref="IPlug"/>s are returned
		/// which are connected to this instance. If this instance is an <see cref="IPlug"/> then all
		/// <see cref="ISocket"/>s are returned which are connected to this instance.</returns>
		public static IConnector[] Disconnect(this IConnector connector)
		{
			// Socket is tested before plug, so an object implementing both interfaces is always
			// disconnected as a socket.
			ISocket socket = connector as ISocket;
			if (socket != null)
			{
				return socket.Disconnect();
			}

			IPlug plug = connector as IPlug;
			if (plug != null)
			{
				return plug.Disconnect();
			}

			// A connector that is neither socket nor plug yields null rather than an empty array;
			// callers must check for null.
			return null;
		}

		/// <summary>
		/// Gets all <see cref="Connection"/>s defined for this <see cref="IConnector"/>.
		/// </summary>
		/// <param name="connector">An <see cref="IConnector"/>.</param>
		/// <returns><see cref="Connection"/>s for this <see cref="IConnector"/>.</returns>
		public static Connection[] GetConnections(this IConnector connector)
		{
			// Plug is tried first; a connector that is neither yields null, not an empty array.
			Connection[] connections = GetConnections(connector as IPlug) ??
										GetConnections(connector as ISocket);
			return connections;
		}

		/// <summary>
		/// Gets all <see cref="Connection"/>s defined for this <see cref="IPlug"/>.
		/// </summary>
		/// <param name="plug">An <see cref="IPlug"/>.</param>
		/// <returns><see cref="Connection"/>s for this <see cref="IPlug"/>.</returns>
		private static Connection[] GetConnections(IPlug plug)
		{
			if (plug == null) return null;

			// Each element pairs the plug with one socket, so the array length equals the number
			// of connected sockets and is zero when none are connected.
			ISocket[] sockets = plug.GetSockets();

			Connection[] connections = new Connection[sockets.Length];
			for (int i = 0; i < sockets.Length; i++)
			{
				connections[i] = Connection.Create(sockets[i], plug);
			}

			return connections;
		}

		/// <summary>
		/// Gets all <see cref="Connection"/>s defined for this <see cref="ISocket"/>.
		/// </summary>
		/// <param name="socket">An <see cref="ISocket"/>.</param>
		/// <returns><see cref="Connection"/>s for this <see cref="ISocket"/>.</returns>
		private static Connection[] GetConnections(ISocket socket)
		{
			if (socket == null) return null;

			// One connection per connected plug; an unconnected socket yields an empty array.
			IPlug[] plugs = socket.GetPlugs();

			Connection[] connections = new Connection[plugs.Length];
			for (int i = 0; i < plugs.Length; i++)
			{
				connections[i] = Connection.Create(socket, plugs[i]);
			}

			return connections;
		}

		/// <summary>
		/// Gets the <see cref="Connection"/> for this <see cref="IConnector"/> and the specified
		/// one.
		/// </summary>
		/// <param name="connector">An <see cref="IConnector"/>.</param>
		/// <param name="other">An <see cref="IConnector"/>.</param>
		/// <returns>The only valid <see cref="Connection"/> between this <see cref="IConnector"/>
		/// and the specified one; if one does not exist <b>null</b> is returned.</returns>
		public static Connection GetConnection(this IConnector connector, IConnector other)
		{
			// GetConnections returns null for a connector that is neither socket nor plug, so
			// FirstOrDefault would throw here in that case. A match on either end is accepted, so
			// the first connection touching other is returned.
			return GetConnections(connector).FirstOrDefault((c) => c.Plug == other || c.Socket == other);
		}
	}
}
