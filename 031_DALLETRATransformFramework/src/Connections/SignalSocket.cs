/*
 * Fans a payload-less signal out to an ordered list of connected plugs. Connect, Disconnect and
 * MovePlug change that list under SyncLock and then drop a snapshot array. Send reads the
 * snapshot, rebuilding it lazily, and calls each plug's Receive either on the calling thread or
 * through StartNewThread, which ends in InvokeHandler. Connect and Disconnect mark the plug as in
 * progress so that the plug calling back into this socket does not repeat the work.
 */
using System;
using System.Collections.Generic;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Server;
namespace DALLETRA.TransformFramework.Connections
{
	[Serializable]
	public class SignalSocket : Socket, ISignalSocket
	{
		#region Data members
		/// <summary>
		/// Snapshot of m_connectedPlugs, where null means stale; Send iterates it without holding
		/// the lock, so a concurrent Connect cannot disturb the iteration.
		/// </summary>
		[NonSerialized]
		private volatile ISignalPlug[] m_cachedPlugs;
		
		
		/// <summary>
		/// List order is the delivery order when plugs are called on the current thread.
		/// </summary>
		[Serialization.StateSignature(true, OrderedEnumerable=true)]
		private List<ISignalPlug> m_connectedPlugs = new List<ISignalPlug>();
		#endregion
		
		
		public SignalSocket(string name) : base(name) { }
		public SignalSocket(string name, string userName) : base(name, userName) { }


		public override Type DataType
		{
			// A signal carries no value, so there is no data type.
			get { return null; }
		}

		public virtual void Send()
		{
			TestInterrupt();
			ISignalPlug[] plugs = GetCachedPlugs();
			if (UseMultithreading)
				TransmitOnNewThreads(plugs);
			else
				TransmitOnCurrentThread(plugs);
		}

		private ISignalPlug[] GetCachedPlugs()
		{
			// Double-checked: the outer test skips the lock once a snapshot exists, and the inner
			// test stops two threads from both building one.
			if (m_cachedPlugs == null)
				lock (SyncLock)
					if (m_cachedPlugs == null)
						m_cachedPlugs = m_connectedPlugs.ToArray();
			return m_cachedPlugs;
		}

		private void ClearCachedPlugs()
		{
			lock (SyncLock)
				m_cachedPlugs = null;
		}

		private void TransmitOnNewThreads(ISignalPlug[] plugs)
		{
			foreach (ISignalPlug plug in plugs)
				StartNewThread(new InvocationData(plug, null));
		}

		private void TransmitOnCurrentThread(ISignalPlug[] plugs)
		{
			if (HandleDownstreamErrors)
				foreach (ISignalPlug plug in plugs)
					ReceiveWithErrorHandling(plug);
			else
				foreach (ISignalPlug plug in plugs)
					plug.Receive();
		}

		protected override void InvokeHandler(object state)
		{
			InvocationData data = (InvocationData)state;
			ISignalPlug plug = (ISignalPlug)data.Receiver;
			if (HandleDownstreamErrors)
				ReceiveWithErrorHandling(plug);
			else
				plug.Receive();
		}

		/// <summary>
		/// Only TransformException is swallowed, so one failing plug does not stop later plugs; any
		/// other exception still propagates.
		/// </summary>
		private static void ReceiveWithErrorHandling(ISignalPlug p)
		{
			try { p.Receive(); }
			catch (TransformException) { }
		}
		
		
		public override bool CanConnect(IPlug plug)
		{
			return CanConnectLogically(plug);
		}
		
		public override CanConnectResult GetCanConnectResult(IPlug plug)
		{
			if (!CanConnectLogically(plug))
				return CanConnectResult.No;
			return CanConnectResult.Yes;
		}
		
		
		protected bool IsConnected(IPlug plug)
		{
			lock (SyncLock)
				return m_connectedPlugs.Contains(plug as ISignalPlug);
		}
		
		protected bool CanConnectLogically(IPlug plug)
		{
			return plug is ISignalPlug && Connector.CanConnectByParent(this, plug);
		}
		
		protected bool CanConnectInternal(IPlug plug)
		{
			return CanConnectLogically(plug) && !IsConnected(plug);
		}		
		
		
		public override bool Connect(IPlug plug)
		{
			bool result;
			lock (SyncLock)
			{
				// Appends: with three plugs connected, position is 3 and the new plug lands at
				// index 3.
				int position = m_connectedPlugs.Count;
				result = Connect(position, plug);
			}
			return result;
		}
		
		public override bool Connect(int position, IPlug plug)
		{
			bool result;
			lock (SyncLock)
			{
				// plug.Connect(this) may call back into this method; the in-progress mark makes
				// that nested call return true without inserting the plug twice, and finally
				// removes the mark even if Insert throws.
				if (IsBeingConnected(plug))
				{
					result = true;
				}
				else
				{
					try
					{
						AddConnectingPlug(plug);
						result = CanConnectInternal(plug);
						if (result)
						{
							m_connectedPlugs.Insert(position, (ISignalPlug)plug);
							ClearCachedPlugs();
							plug.Connect(this);
							OnPlugConnected(new SocketEventArgs { Plug = plug, ConnectionNumber = position });
						}
					}
					finally
					{
						RemoveConnectingPlug(plug);
					}
				}
			}
			return result;
		}

		public override void MovePlug(int fromPosition, int toPosition)
		{
			lock (SyncLock)
			{
				// Equal positions return before the count and range checks, so MovePlug(5, 5) on
				// an empty socket does nothing. Moving 0 to 2 in [A,B,C] removes A to give [B,C],
				// then inserts it at 2 to give [B,C,A].
				if (fromPosition == toPosition)
					return;
				else if (m_connectedPlugs.Count <= 1)
					throw new InvalidOperationException("A connection's sequence number can only be changed if there are at least two connections");
				else if (fromPosition < 0 || fromPosition >= m_connectedPlugs.Count)
					throw new ArgumentOutOfRangeException("fromPosition");
				else if (toPosition < 0 || toPosition >= m_connectedPlugs.Count)
					throw new ArgumentOutOfRangeException("toPosition");

				ISignalPlug plug = m_connectedPlugs[fromPosition];
				m_connectedPlugs.RemoveAt(fromPosition);
				m_connectedPlugs.Insert(toPosition, plug);
				ClearCachedPlugs();
			}
		}

		public override bool TransmissionGuaranteed(IPlug plug)
		{
			if (GetPosition(plug) == -1)
				throw new ArgumentException("plug is not connected to this ISocket");
			return true;
		}
		
		public override bool Disconnect(IPlug plug)
		{
			bool result;
			lock (SyncLock)
			{
				// Same re-entry guard as Connect; position is read before Remove so the event
				// reports the plug's former index.
				if (IsBeingDisconnected(plug))
				{
					result = true;
				}
				else
				{
					try
					{
						AddDisconnectingPlug(plug);
						int position = GetPosition(plug);
						result = m_connectedPlugs.Remove(plug as ISignalPlug);
						ClearCachedPlugs();
						if (result)
						{
							plug.Disconnect(this);
							OnPlugDisconnected(new SocketEventArgs { Plug = plug, ConnectionNumber = position });
						}
					}
					finally
					{
						RemoveDisconnectingPlug(plug);
					}
				}
			}
			return result;
		}
		
		public override IPlug[] Disconnect()
		{
			IPlug[] result;
			lock (SyncLock)
			{
				// Works on a copy, because each Disconnect call removes entries from
				// m_connectedPlugs.
				result = GetPlugs();
				foreach (IPlug plug in result)
					Disconnect(plug);
				m_connectedPlugs.Clear();
			}
			return result;
		}
		
		public override IPlug[] GetPlugs()
		{
			lock (SyncLock)
				return m_connectedPlugs.ToArray();
		}
		
		public override int GetPosition(IPlug plug)
		{
			lock (SyncLock)
				return m_connectedPlugs.IndexOf(plug as ISignalPlug);
		}
	}
}
