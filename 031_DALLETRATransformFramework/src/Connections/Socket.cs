/*
 * Shared base for sockets, holding state that does not depend on the data type: the threading and
 * error-handling flags, interrupt wiring, socket events, and the sets used to stop connect and
 * disconnect from recursing. Interrupt support is found by going from Host to its Parent and
 * asking that group for a facilitator. The facilitator is cached and looked up again when the host
 * or its parent changes. A lazily created waiting room carries blocking, releasing, per-thread
 * data and interruptible-event subscriptions. Setting Host and deserializing both resubscribe to
 * the host's parent events and register with the interrupt manager. Derived classes supply the
 * connection storage and InvokeHandler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading;
using DALLETRA.Common.Attributes;
using DALLETRA.Serialization;
using DALLETRA.TransformFramework.Features.Utilities;
using DALLETRA.TransformFramework.Server;
using DALLETRA.TransformFramework.Server.Services;
using DALLETRA.Events;

namespace DALLETRA.TransformFramework.Connections
{
	[Serializable]
	public abstract class Socket : Connector, ISocket, IInterruptible, IKeyedEventSubscriber<FeatureEvent>
	{
		/// <summary>
		/// Separate from SyncLock; it guards only the facilitator lookup.
		/// </summary>
		[NonSerialized]
		private object m_interruptLock;

		private bool m_useMultithreading = false;
		/// <summary>
		/// Lets streams that lack this field still deserialize, leaving it false.
		/// </summary>
		[OptionalField]
		private bool m_handleDownstreamErrors = false;

		/// <summary>
		/// Volatile so the double-checked lazy creation in GetWaitingRoom publishes a fully built
		/// instance.
		/// </summary>
		[NonSerialized]
		private volatile IThreadWaitingRoom m_waitingRoom;

		private IInterruptBehaviour m_interruptBehaviour;

		[NonSerialized]
		private volatile IInterruptFacilitator m_facilitator;

		/// <summary>
		/// Plugs whose Connect or Disconnect call is under way on this socket; consulted to stop
		/// re-entrant calls from recursing. Not serialized, so InitialiseNonSerialisedState must
		/// create them.
		/// </summary>
		[NonSerialized]
		private List<IPlug> m_connectingPlugs;
		[NonSerialized]
		private List<IPlug> m_disconnectingPlugs;

		/// <summary>
		/// Each publisher is built with every value of its enum as a supported key.
		/// </summary>
		private KeyedEventPublisher<InterruptibleEvent> m_interruptibleEventPublisher =
			new KeyedEventPublisher<InterruptibleEvent>(
				(InterruptibleEvent[])Enum.GetValues(typeof(InterruptibleEvent)));
		private KeyedEventPublisher<SocketEvent> m_socketEventPublisher =
			new KeyedEventPublisher<SocketEvent>(
				(SocketEvent[])Enum.GetValues(typeof(SocketEvent)));

		protected Socket(string name)
			: base(name)
		{
		}

		protected Socket(string name, string userName)
			: base(name, userName)
		{
		}

		/// <summary>
		/// Bundles receiver and payload into one object, because WaitCallback takes a single state
		/// argument.
		/// </summary>
		protected struct InvocationData
		{
			public object Receiver;
			public object Data;
			public InvocationData(object receiver, object data)
			{
				Receiver = receiver;
				Data = data;
			}
		}

		public abstract bool CanConnect(IPlug plug);

		public abstract CanConnectResult GetCanConnectResult(IPlug plug);

		public abstract bool Connect(IPlug plug);

		public abstract bool Connect(int position, IPlug plug);

		public abstract IPlug[] GetPlugs();

		public abstract int GetPosition(IPlug plug);

		public abstract void MovePlug(int fromPosition, int toPosition);

		public abstract bool TransmissionGuaranteed(IPlug plug);

		public abstract bool Disconnect(IPlug plug);

		public abstract IPlug[] Disconnect();

		protected override void InitialiseNonSerialisedState()
		{
			base.InitialiseNonSerialisedState();

			m_interruptLock = new object();

			m_connectingPlugs = new List<IPlug>();
			m_disconnectingPlugs = new List<IPlug>();
		}

		public override IFeature Host
		{
			get { return base.Host; }
			// Order matters: deregistration and unsubscription use the old Host, and therefore the
			// cached facilitator of the old group, before it is replaced. Registration then
			// refreshes the facilitator from the new host's parent.
			set
			{
				UnsubscribeFromHostEvents();
				DeregisterFromInterruptManager();
				base.Host = value;
				SubscribeToHostEvents();
				RegisterWithInterruptManager();
			}
		}

		private void SubscribeToHostEvents()
		{
			var host = Host;
			if (host != null)
			{
				host.Subscribe(FeatureEvent.ParentChanging, this);
				host.Subscribe(FeatureEvent.ParentChanged, this);
			}
		}

		private void UnsubscribeFromHostEvents()
		{
			var host = Host;
			if (host != null)
			{
				host.Unsubscribe(FeatureEvent.ParentChanging, this);
				host.Unsubscribe(FeatureEvent.ParentChanged, this);
			}
		}

		#region UseMultithreading
		[DefaultValue(false)]
		[LocalizedCategory(typeof(DALLETRA.Resources.TextResources), "Category_Operation")]
		[LocalizedDescription(typeof(DALLETRA.Resources.TextResources), "LD_Socket_UseMultithreading")]
		[DisplayName("Asynchronous")]
		public bool UseMultithreading
		{
			get { return m_useMultithreading; }
			set
			{
				// The change event is raised only when the value actually changes.
				if (m_useMultithreading != value)
				{
					m_useMultithreading = value;
					OnUseMultithreadingChanged();
				}
			}
		}
		#endregion

		#region HandleDownstreamErrors
		[LocalizedDescription(typeof(DALLETRA.Resources.TextResources), "LD_Socket_HandleDownstreamErrors")]
		[LocalizedCategory(typeof(DALLETRA.Resources.TextResources), "Category_Operation")]
		[DefaultValue(false)]
		
		public bool HandleDownstreamErrors
		{
			get { return m_handleDownstreamErrors; }
			set { m_handleDownstreamErrors = value; }
		}
		#endregion

		/// <summary>
		/// The coordinator later calls the derived InvokeHandler with this state on another thread.
		/// </summary>
		protected void StartNewThread(object state)
		{
			ThreadCoordinator.GetCoordinator().StartNewThread(
				new WaitCallback(InvokeHandler), state);
		}

		protected abstract void InvokeHandler(object state);

		/// <summary>
		/// Created once, from the facilitator when there is one and as a plain ThreadWaitingRoom
		/// otherwise. It is not rebuilt if the facilitator later changes.
		/// </summary>
		private IThreadWaitingRoom GetWaitingRoom()
		{
			if (m_waitingRoom == null)
			{
				lock (SyncLock)
				{
					if (m_waitingRoom == null)
					{
						var facilitator = GetInterruptFacilitator();
						m_waitingRoom = facilitator == null ?
							new ThreadWaitingRoom(this) :
							facilitator.CreateWaitingRoom(this);
					}
				}
			}
			return m_waitingRoom;
		}

		#region Block, Release
		public void Block()
		{
			var waitingRoom = GetWaitingRoom();
			waitingRoom.Block();
		}

		public void Release()
		{
			var waitingRoom = GetWaitingRoom();
			waitingRoom.Release();
		}

		public void Release(int threadId)
		{
			var waitingRoom = GetWaitingRoom();
			waitingRoom.Release(threadId);
		}
		#endregion

		[System.ComponentModel.Browsable(false)]
		[StateSignature(false)]
		public IInterruptBehaviour InterruptBehaviour
		{
			get { return m_interruptBehaviour; }
			// The behaviour is passed to the manager at once and again after deserialization.
			set
			{
				m_interruptBehaviour = value;
				InformInterruptManagerOfBehaviour();
			}
		}

		private void InformInterruptManagerOfBehaviour()
		{
			var interruptManager = GetInterruptManager();
			if (interruptManager != null)
			{
				interruptManager.SetBehaviour(this, m_interruptBehaviour);
			}
		}

		#region Attributes
		public ThreadData GetData(int threadId)
		{
			var waitingRoom = GetWaitingRoom();
			return waitingRoom.GetData(threadId);
		}

		public ThreadData[] GetPropertyValues(int threadId, string[] hierarchicalParentPropertyName)
		{
			var waitingRoom = GetWaitingRoom();
			return waitingRoom.GetPropertyValues(threadId, hierarchicalParentPropertyName);
		}

		public SetDataResult SetData(int threadId, string[] hierarchicalPropertyName, string data)
		{
			var waitingRoom = GetWaitingRoom();
			return waitingRoom.SetData(threadId, hierarchicalPropertyName, data);
		}
		#endregion

		protected IInterruptManager GetInterruptManager()
		{
			return GetInterruptManager(false);
		}

		private IInterruptManager GetInterruptManager(bool refresh)
		{
			var facilitator = GetInterruptFacilitator(refresh);
			if (facilitator != null)
			{
				return facilitator.InterruptManager;
			}
			return null;
		}

		protected IInterruptFacilitator GetInterruptFacilitator()
		{
			return GetInterruptFacilitator(false);
		}

		/// <summary>
		/// refresh forces a fresh lookup even when a facilitator is cached. The result is null when
		/// there is no host or the host has no parent.
		/// </summary>
		private IInterruptFacilitator GetInterruptFacilitator(bool refresh)
		{
			if (m_facilitator == null || refresh)
			{
				lock (m_interruptLock)
				{
					if (m_facilitator == null || refresh)
					{
						var feature = Host;
						var group = feature == null ? null : feature.Parent;
						m_facilitator = group == null ? null : group.FindFacilitator();
					}
				}
			}
			return m_facilitator;
		}

		/// <summary>
		/// Returns at once when there is no facilitator, interrupt testing is disabled, or there is
		/// no manager. Otherwise the thread enters the waiting room under this socket's
		/// hierarchical name, where it may be held.
		/// </summary>
		protected void TestInterrupt()
		{
			var facilitator = GetInterruptFacilitator();
			if (facilitator != null)
			{
				if (facilitator.InterruptTestingDisabled)
				{
					return;
				}
				var manager = facilitator.InterruptManager;
				if (manager != null)
				{
					var waitingRoom = GetWaitingRoom();
					waitingRoom.Enter(manager, GetHierarchicalName().ToString());
				}
			}
		}

		/// <summary>
		/// Same as TestInterrupt, except the waiting room returns a value, possibly replaced, that
		/// is written back through the ref.
		/// </summary>
		protected void TestInterrupt<T>(ref T data)
		{
			var facilitator = GetInterruptFacilitator();
			if (facilitator != null)
			{
				if (facilitator.InterruptTestingDisabled)
				{
					return;
				}
				var manager = facilitator.InterruptManager;
				if (manager != null)
				{
					var waitingRoom = GetWaitingRoom();
					data = waitingRoom.Enter(
						manager, data, GetHierarchicalName().ToString());
				}
			}
		}

		/// <summary>
		/// Any other key is ignored.
		/// </summary>
		public void OnEvent(object sender, KeyedEventArgs<FeatureEvent> args)
		{
			switch (args.Key)
			{
				case FeatureEvent.ParentChanging:
					ParentChanging(sender, args.InnerEventArgs);
					break;
				case FeatureEvent.ParentChanged:
					ParentChanged(sender, args.InnerEventArgs);
					break;
			}
		}

		/// <summary>
		/// Deregisters while the cached facilitator still refers to the old group; ParentChanged
		/// then registers with a refreshed lookup.
		/// </summary>
		protected virtual void ParentChanging(object sender, EventArgs e)
		{
			DeregisterFromInterruptManager();
		}

		private void DeregisterFromInterruptManager()
		{
			var interruptManager = GetInterruptManager();
			if (interruptManager != null)
			{
				interruptManager.Deregister(this);
			}
		}

		protected virtual void ParentChanged(object sender, EventArgs e)
		{
			RegisterWithInterruptManager();
		}

		private void RegisterWithInterruptManager()
		{
			var interruptManager = GetInterruptManager(true);
			if (interruptManager != null)
			{
				interruptManager.Register(this);
			}
		}

		/// <summary>
		/// Re-subscribes to host events, re-registers with the interrupt manager and resends the
		/// interrupt behaviour after deserialization.
		/// </summary>
		[OnDeserialized]
		void OnDeserialized(StreamingContext context)
		{
			SubscribeToHostEvents();
			RegisterWithInterruptManager();
			InformInterruptManagerOfBehaviour();
		}

		/// <summary>
		/// Interruptible events are delegated to the waiting room, creating it if needed. Socket
		/// events use this socket's own publisher.
		/// </summary>
		public void Subscribe(InterruptibleEvent eventKey, IKeyedEventSubscriber<InterruptibleEvent> subscriber)
		{
			var waitingRoom = GetWaitingRoom();
			waitingRoom.Subscribe(eventKey, subscriber);
		}

		public void Unsubscribe(InterruptibleEvent eventKey, IKeyedEventSubscriber<InterruptibleEvent> subscriber)
		{
			var waitingRoom = GetWaitingRoom();
			waitingRoom.Unsubscribe(eventKey, subscriber);
		}

        public bool SupportsEvent(InterruptibleEvent eventKey)
        {
            var waitingRoom = GetWaitingRoom();
            return waitingRoom.SupportsEvent(eventKey);
        }

		public void Subscribe(SocketEvent eventKey, IKeyedEventSubscriber<SocketEvent> subscriber)
		{
			m_socketEventPublisher.Subscribe(eventKey, subscriber);
		}

		public void Unsubscribe(SocketEvent eventKey, IKeyedEventSubscriber<SocketEvent> subscriber)
		{
			m_socketEventPublisher.Unsubscribe(eventKey, subscriber);
		}

        public bool SupportsEvent(SocketEvent eventKey)
        {
            return m_socketEventPublisher.SupportsEvent(eventKey);
        }

		protected virtual void OnPlugConnected(SocketEventArgs e)
		{
			RaiseEvent(SocketEvent.PlugConnected, e);
		}

		protected virtual void OnPlugDisconnected(SocketEventArgs e)
		{
			RaiseEvent(SocketEvent.PlugDisconnected, e);
		}

		protected virtual void OnUseMultithreadingChanged()
		{
			RaiseEvent(SocketEvent.UseMultithreadingChanged, EventArgs.Empty);
		}

		private void RaiseEvent(SocketEvent eventKey, EventArgs e)
		{
			m_socketEventPublisher.Fire(eventKey, this, e);
		}

		/// <summary>
		/// Locks the list itself, independently of SyncLock; List.Remove removes only the first
		/// match, so a plug added twice stays marked until both calls finish.
		/// </summary>
		protected void AddConnectingPlug(IPlug plug)
		{
			lock (m_connectingPlugs)
			{
				m_connectingPlugs.Add(plug);
			}
		}

		protected void RemoveConnectingPlug(IPlug plug)
		{
			lock (m_connectingPlugs)
			{
				m_connectingPlugs.Remove(plug);
			}
		}

		protected bool IsBeingConnected(IPlug plug)
		{
			lock (m_connectingPlugs)
			{
				return m_connectingPlugs.Contains(plug);
			}
		}

		protected void AddDisconnectingPlug(IPlug plug)
		{
			lock (m_disconnectingPlugs)
			{
				m_disconnectingPlugs.Add(plug);
			}
		}

		protected void RemoveDisconnectingPlug(IPlug plug)
		{
			lock (m_disconnectingPlugs)
			{
				m_disconnectingPlugs.Remove(plug);
			}
		}

		protected bool IsBeingDisconnected(IPlug plug)
		{
			lock (m_disconnectingPlugs)
			{
				return m_disconnectingPlugs.Contains(plug);
			}
		}
	}
}
