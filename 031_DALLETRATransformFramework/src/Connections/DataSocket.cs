/*
 * Fans each value passed to Send out to an ordered list of pipes, one pipe per connected plug.
 * Send first passes the value through the interrupt check, which may block the thread or replace
 * the value. It then takes an array snapshot of the pipe list and transmits to each pipe, either
 * on the calling thread or by queuing one InvocationData per pipe for InvokeHandler on other
 * threads. Connect, Disconnect and MovePlug change the list under SyncLock and then clear the
 * snapshot, so the next Send rebuilds it. When a pipe reports a failed transmission, the host is
 * told if it is an ISocketHost.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Connections
{
	[Serializable]
	public class DataSocket<T> : Socket, IDataSocket<T>
	{
		/// <summary>
		/// List order is the connection order: an index here is the position that GetPosition
		/// returns and that plug events report.
		/// </summary>
		[StateSignature(true, OrderedEnumerable = true)]
		private List<Pipe<T>> m_pipes = new List<Pipe<T>>();
		/// <summary>
		/// Read-only snapshot that Send iterates without taking SyncLock; null means it must be
		/// rebuilt from m_pipes.
		/// </summary>
		[NonSerialized]
		private volatile Pipe<T>[] m_cachedPipes = null;

		public DataSocket(string name)
			: base(name)
		{
		}

		public DataSocket(string name, string userName)
			: base(name, userName)
		{
		}

		#region IDataSocket members
		public override Type DataType
		{
			get { return typeof(T); }
		}

		public virtual void Send(T data)
		{
			// May block this thread in the waiting room and may swap the value before any pipe
			// sees it.
			TestInterrupt(ref data);
			var pipes = GetCachedPipes();
			if (UseMultithreading)
			{
				TransmitOnNewThreads(pipes, data);
			}
			else
			{
				TransmitOnCurrentThread(pipes, data);
			}
		}
		#endregion

		/// <summary>
		/// Double-checked lazy build: the volatile null test skips the lock when a snapshot exists.
		/// A Send already iterating an old array is unaffected by later list changes.
		/// </summary>
		private Pipe<T>[] GetCachedPipes()
		{
			if (m_cachedPipes == null)
			{
				lock (SyncLock)
				{
					if (m_cachedPipes == null)
					{
						m_cachedPipes = m_pipes.ToArray();
					}
				}
			}
			return m_cachedPipes;
		}

		private void ClearCachedPipes()
		{
			lock (SyncLock)
			{
				m_cachedPipes = null;
			}
		}

		private void TransmitOnNewThreads(Pipe<T>[] pipes, T data)
		{
			foreach (var p in pipes)
			{
				StartNewThread(new InvocationData(p, data));
			}
		}

		private void TransmitOnCurrentThread(Pipe<T>[] pipes, T data)
		{
			if (HandleDownstreamErrors)
			{
				foreach (var p in pipes)
				{
					TransmitWithErrorHandling(p, data);
				}
			}
			else
			{
				foreach (var p in pipes)
				{
					Transmit(p, data);
				}
			}
		}

		/// <summary>
		/// Runs on a coordinator thread queued by TransmitOnNewThreads; the receiver and payload
		/// come back out of the InvocationData boxed there.
		/// </summary>
		protected override void InvokeHandler(object state)
		{
			var data = (InvocationData)state;
			var p = data.Receiver as Pipe<T>;
			var arg = (T)data.Data;
			if (HandleDownstreamErrors)
			{
				TransmitWithErrorHandling(p, arg);
			}
			else
			{
				Transmit(p, arg);
			}
		}

		/// <summary>
		/// Only TransformException is swallowed, so the remaining pipes still receive the value;
		/// any other exception propagates to the caller.
		/// </summary>
		private void TransmitWithErrorHandling(Pipe<T> p, T data)
		{
			try
			{
				Transmit(p, data);
			}
			catch (TransformException)
			{
			}
		}

		/// <summary>
		/// A false return rather than an exception is what triggers the host notification.
		/// </summary>
		private void Transmit(Pipe<T> pipe, T data)
		{
			if (!pipe.Transmit(data))
			{
				NotifySocketHostOfFailedTransmission(pipe.Plug, data);
			}
		}

		protected void NotifySocketHostOfFailedTransmission(IPlug toPlug, T data)
		{
			var socketHost = Host as ISocketHost;
			if (socketHost != null)
			{
				socketHost.NotifyFailedTransmission(this, toPlug, data);
			}
		}

		#region IConnector members
		public override bool CanConnect(IPlug plug)
		{
			return CanConnectLogically(plug);
		}

		/// <summary>
		/// Three outcomes: False when the link is not logically possible; True when a newly created
		/// pipe guarantees transmission; otherwise GuaranteedWithUpgrade. A pipe is built here only
		/// to query it.
		/// </summary>
		public override CanConnectResult GetCanConnectResult(IPlug plug)
		{
			return !CanConnectLogically(plug)
				? CanConnectResult.False
				: Pipe<T>.Create(plug).TransmissionGuaranteed
				? CanConnectResult.True
				: CanConnectResult.GuaranteedWithUpgrade;
		}

		protected bool CanConnectLogically(IPlug plug)
		{
			return Pipe<T>.CanCreate(plug) && Connector.CanConnectByParent(this, plug);
		}

		protected bool CanConnectInternal(IPlug plug)
		{
			return !IsConnected(plug) && CanConnectLogically(plug);
		}

		protected virtual bool IsConnected(IPlug plug)
		{
			return GetPosition(plug) > -1;
		}

		/// <summary>
		/// Appends at the end; the count is read inside the lock, so it cannot change before the
		/// insert.
		/// </summary>
		public override bool Connect(IPlug plug)
		{
			lock (SyncLock)
			{
				var position = m_pipes.Count;
				return Connect(position, plug);
			}
		}

		public override bool Connect(int position, IPlug plug)
		{
			lock (SyncLock)
			{
				// Re-entrancy guard: plug.Connect(this) below may call back here for the same
				// plug, and returning true ends that recursion. The lock is re-entrant on the same
				// thread.
				if (IsBeingConnected(plug))
				{
					return true;
				}
				try
				{
					AddConnectingPlug(plug);
					var success = CanConnectInternal(plug);
					if (success)
					{
						var pipe = Pipe<T>.Create(plug);
						success = pipe != null;
						if (success)
						{
							// Position is not checked here; List.Insert throws
							// ArgumentOutOfRangeException unless it is between 0 and Count.
							m_pipes.Insert(position, pipe);
							ClearCachedPipes();
							plug.Connect(this);
							OnPlugConnected(new SocketEventArgs { Plug = plug, ConnectionNumber = position });
						}
					}
					return success;
				}
				finally
				{
					// Runs even when an exception is thrown, so a failed attempt never leaves the
					// plug marked as connecting.
					RemoveConnectingPlug(plug);
				}
			}
		}

		public override void MovePlug(int fromPosition, int toPosition)
		{
			lock (SyncLock)
			{
				if (fromPosition == toPosition)
				{
					return;
				}
				if (m_pipes.Count <= 1)
				{
					throw new InvalidOperationException(
						"A connection's sequence number can only be changed "
						+ "if there are at least two connections");
				}
				if (fromPosition < 0 || fromPosition >= m_pipes.Count)
				{
					throw new ArgumentOutOfRangeException("fromPosition");
				}
				if (toPosition < 0 || toPosition >= m_pipes.Count)
				{
					throw new ArgumentOutOfRangeException("toPosition");
				}
				// Example: pipes [A,B,C] with MovePlug(0,2); removing A gives [B,C], and inserting
				// at 2 gives [B,C,A].
				var pipe = m_pipes[fromPosition];
				m_pipes.RemoveAt(fromPosition);
				m_pipes.Insert(toPosition, pipe);
				ClearCachedPipes();
			}
		}

		public override bool TransmissionGuaranteed(IPlug plug)
		{
			var pipe = GetPipeForPlug(plug);
			if (pipe == null)
			{
				throw new ArgumentException("plug is not connected to this ISocket");
			}
			return pipe.TransmissionGuaranteed;
		}
		#endregion

		public override bool Disconnect(IPlug plug)
		{
			lock (SyncLock)
			{
				// Same re-entrancy guard as Connect, for the call back through
				// plug.Disconnect(this).
				if (IsBeingDisconnected(plug))
				{
					return true;
				}
				try
				{
					AddDisconnectingPlug(plug);
					var pipe = GetPipeForPlug(plug);
					var success = pipe != null;
					if (success)
					{
						// Read before removal so the event reports the index the plug held.
						var position = GetPosition(plug);
						success = m_pipes.Remove(pipe);
						ClearCachedPipes();
						if (success)
						{
							plug.Disconnect(this);
							OnPlugDisconnected(new SocketEventArgs { Plug = plug, ConnectionNumber = position });
						}
					}
					return success;
				}
				finally
				{
					RemoveDisconnectingPlug(plug);
				}
			}
		}

		private Pipe<T> GetPipeForPlug(IPlug plug)
		{
			lock (SyncLock)
			{
				return m_pipes.FirstOrDefault(pipe => pipe.Plug == plug);
			}
		}

		public override IPlug[] Disconnect()
		{
			lock (SyncLock)
			{
				// Iterates a copied array, because each Disconnect call removes entries from
				// m_pipes.
				var plugs = GetPlugs();
				foreach (var plug in plugs)
				{
					Disconnect(plug);
				}
				m_pipes.Clear();
				return plugs;
			}
		}

		public override IPlug[] GetPlugs()
		{
			lock (SyncLock)
			{
				return m_pipes
					.Select(pipe => pipe.Plug)
					.ToArray();
			}
		}

		public override int GetPosition(IPlug plug)
		{
			lock (SyncLock)
			{
				// IPlug is an interface, so == compares references; returns -1 when no pipe holds
				// the plug.
				return m_pipes.FindIndex(pipe => pipe.Plug == plug);
			}
		}
	}
}
