using System;
using System.Collections.Generic;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{
	/// <summary>
	/// A join between a socket and a plug. <see cref="Create"/> hands out one instance per
	/// socket/plug pair, so the same pair always yields the same <see cref="Connection"/> until
	/// <see cref="Clear"/> is called.
	/// </summary>
	[Serializable]
	public sealed class Connection
	{
		#region Fields

		private static readonly Dictionary<KeyValuePair<ISocket, IPlug>, Connection> s_connections =
			new Dictionary<KeyValuePair<ISocket, IPlug>, Connection>();

		private readonly ISocket m_socket;
		private readonly IPlug m_plug;

		#endregion

		#region Constructors

		private Connection(ISocket socket, IPlug plug)
		{
			m_socket = socket;
			m_plug = plug;
		}

		#endregion

		#region Static members

		/// <summary>
		/// Gets the <see cref="Connection"/> for the specified socket and plug.
		/// </summary>
		/// <param name="socket">The sending end.</param>
		/// <param name="plug">The receiving end.</param>
		/// <returns>The <see cref="Connection"/> joining <paramref name="socket"/> to <paramref name="plug"/>.</returns>
		public static Connection Create(ISocket socket, IPlug plug)
		{
			if (socket == null)
				throw new ArgumentNullException("socket");
			if (plug == null)
				throw new ArgumentNullException("plug");

			var key = new KeyValuePair<ISocket, IPlug>(socket, plug);
			lock (s_connections)
			{
				Connection connection;
				if (!s_connections.TryGetValue(key, out connection))
				{
					connection = new Connection(socket, plug);
					s_connections.Add(key, connection);
				}
				return connection;
			}
		}

		/// <summary>
		/// Forgets every <see cref="Connection"/> handed out so far, for example when another
		/// project is opened.
		/// </summary>
		public static void Clear()
		{
			lock (s_connections)
			{
				s_connections.Clear();
			}
		}

		#endregion

		#region Properties

		public ISocket Socket
		{
			get { return m_socket; }
		}

		public IPlug Plug
		{
			get { return m_plug; }
		}

		/// <summary>
		/// Gets or sets the position of the plug among the socket's plugs, which is the order in
		/// which the socket sends; -1 when the two are not connected.
		/// </summary>
		public int ConnectionNumber
		{
			get { return m_socket.GetPosition(m_plug); }
			set
			{
				int current = ConnectionNumber;
				if (current != value)
					m_socket.MovePlug(current, value);
			}
		}

		/// <summary>
		/// Gets whether the socket guarantees to deliver its data to the plug.
		/// </summary>
		public bool TransmissionGuaranteed
		{
			get { return m_socket.TransmissionGuaranteed(m_plug); }
		}

		#endregion

		#region Equality

		public override bool Equals(object obj)
		{
			var other = obj as Connection;
			return other != null && other.m_socket == m_socket && other.m_plug == m_plug;
		}

		public override int GetHashCode()
		{
			return m_socket.GetHashCode() ^ m_plug.GetHashCode();
		}

		#endregion
	}
}
