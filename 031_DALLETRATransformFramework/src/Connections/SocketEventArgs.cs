using System;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{
	/// <summary>
	/// Describes a plug being connected to or disconnected from a socket.
	/// </summary>
	[Serializable]
	public class SocketEventArgs : EventArgs
	{
		/// <summary>
		/// The plug concerned.
		/// </summary>
		public IPlug Plug { get; set; }

		/// <summary>
		/// The plug's position among the socket's plugs.
		/// </summary>
		public int ConnectionNumber { get; set; }
	}
}
