using System;
using System.Collections.Generic;

using DALLETRA.Common;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework
{
	/// <summary>
	/// Raised before a group changes its API. A handler sets Cancel to veto the change.
	/// </summary>
	[Serializable]
	public class ApiChangingEventArgs : System.ComponentModel.CancelEventArgs
	{
		#region - Construction -

		public ApiChangingEventArgs()
		{
		}

		/// <summary>
		/// additiveChange decides whether the given sockets and plugs are reported as additions or
		/// as removals. The other pair becomes empty arrays.
		/// </summary>
		public ApiChangingEventArgs(ISocket[] sockets, IPlug[] plugs, bool additiveChange)
		{
			if (additiveChange)
			{
				SetProperties(sockets, plugs, null, null);
			}
			else
			{
				SetProperties(null, null, sockets, plugs);
			}
		}

		public ApiChangingEventArgs(ISocket[] socketsToBeAdded, IPlug[] plugsToBeAdded, ISocket[] socketsToBeRemoved, IPlug[] plugsToBeRemoved)
		{
			SetProperties(socketsToBeAdded, plugsToBeAdded, socketsToBeRemoved, plugsToBeRemoved);
		}

		#endregion

		#region - Private Methods -

		/// <summary>
		/// Null is replaced with empty arrays, so handlers can enumerate any list without checking
		/// for null.
		/// </summary>
		private void SetProperties(ISocket[] socketsToBeAdded, IPlug[] plugsToBeAdded, ISocket[] socketsToBeRemoved, IPlug[] plugsToBeRemoved)
		{
			SocketsToBeAdded = socketsToBeAdded ?? new ISocket[0];
			PlugsToBeAdded = plugsToBeAdded ?? new IPlug[0];
			SocketsToBeRemoved = socketsToBeRemoved ?? new ISocket[0];
			PlugsToBeRemoved = plugsToBeRemoved ?? new IPlug[0];
		}

		#endregion

		#region - Public Methods & Properties -

		/// <summary>
		/// The sockets which the transform feature group holding a reference to this event object expects to add to
		/// its API.
		/// </summary>
		/// <value>
		/// TThe sockets which the transform feature group holding a reference to this event object expects to add to
		/// its API. This value will never be <c>null</c>, but will be an empty array if no sockets will be added.
		/// </value>
		public ISocket[] SocketsToBeAdded { get; private set; }

		/// <summary>
		/// The sockets which the transform feature group holding a reference to this event object expects to remove
		/// from its API.
		/// </summary>
		/// <value>
		/// TThe sockets which the transform feature group holding a reference to this event object expects to remove
		/// from its API. This value will never be <c>null</c>, but will be an empty array if no sockets will be
		/// removed.
		/// </value>
		public ISocket[] SocketsToBeRemoved { get; private set; }

		/// <summary>
		/// The plugs which the transform feature group holding a reference to this event object expects to add to
		/// its API.
		/// </summary>
		/// <value>
		/// TThe plugs which the transform feature group holding a reference to this event object expects to add to
		/// its API. This value will never be <c>null</c>, but will be an empty array if no plugs will be added.
		/// </value>
		public IPlug[] PlugsToBeAdded { get; private set; }

		/// <summary>
		/// The plugs which the transform feature group holding a reference to this event object expects to remove
		/// from its API.
		/// </summary>
		/// <value>
		/// TThe plugs which the transform feature group holding a reference to this event object expects to remove
		/// from its API. This value will never be <c>null</c>, but will be an empty array if no plugs will be
		/// removed.
		/// </value>
		public IPlug[] PlugsToBeRemoved { get; private set; }

		#endregion
	}

	/// <summary>
	/// No constructor sets UnderlyingConnectorsToBeRemoved. It stays null unless the caller assigns
	/// it.
	/// </summary>
	[Serializable]
	public class CausalApiChangingEventArgs : ApiChangingEventArgs
	{
		#region - Construction -

		public CausalApiChangingEventArgs()
			: base()
		{
		}

		public CausalApiChangingEventArgs(ISocket[] sockets, IPlug[] plugs, bool additiveChange)
			: base(sockets, plugs, additiveChange)
		{
		}

		public CausalApiChangingEventArgs(ISocket[] socketsToBeAdded, IPlug[] plugsToBeAdded, ISocket[] socketsToBeRemoved, IPlug[] plugsToBeRemoved)
			: base(socketsToBeAdded, plugsToBeAdded, socketsToBeRemoved, plugsToBeRemoved)
		{
		}

		#endregion

		#region - Public Methods & Properties -

		/// <summary>
		/// The underlying connectors of the proxy connectors removed in this change.
		/// </summary>
		/// <value>
		/// A dictionary of underlying connectors, keyed by the removed proxy connector.
		/// </value>
		public Dictionary<IConnector, IConnector> UnderlyingConnectorsToBeRemoved { get; set; }

		#endregion
	}
}
