namespace DALLETRA.Events
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// The root of the keyed event publishers: subscribers register for an event by its key and are
	/// notified through a keyed event handler list when the event with that key is fired.
	/// </summary>
	/// <typeparam name="TKey">The type of the event keys.</typeparam>
	[Serializable]
	public abstract class KeyedEventPublisherBase<TKey> : IKeyedEventPublisher<TKey>
	{
		#region Private Fields
		
		/// <summary>
		/// Null keys are stripped in the constructor, so this array never holds null.
		/// </summary>
		private readonly TKey[] m_eventKeys;
		
		/// <summary>
		/// Holds one handler per subscription, bound to the subscriber's OnEvent.
		/// </summary>
		private readonly KeyedEventHandlerListBase<TKey> m_handlers;
		
		#endregion

		#region Constructors
		
		/// <summary>
		/// Constructor for an event publisher.
		/// </summary>
		/// <param name="handlers">The list that holds the handlers of the subscribers.</param>
		/// <param name="eventKeys">All keys that will be published from this publisher.</param>
		protected KeyedEventPublisherBase(KeyedEventHandlerListBase<TKey> handlers, params TKey[] eventKeys)
		{
			m_handlers = handlers;
			
			List<TKey> keys = new List<TKey>(eventKeys);
			keys.RemoveAll(key => key == null);
			
			m_eventKeys = keys.ToArray();
		}
		
		#endregion

		#region IKeyedEventPublisher<TKey> Members
		
		/// <summary>
		/// Subscribes a receiver of the event to the event. Subscribing to an unsupported key or
		/// with a null subscriber is ignored.
		/// </summary>
		/// <param name="eventKey">The event to subscribe to.</param>
		/// <param name="subscriber">The receiver of the event.</param>
		public void Subscribe(TKey eventKey, IKeyedEventSubscriber<TKey> subscriber)
		{
			if (SupportsEvent(eventKey) && subscriber != null)
				m_handlers.AddHandler(eventKey, subscriber.OnEvent);
		}
		
		/// <summary>
		/// Unsubscribes a receiver of the event.
		/// </summary>
		/// <param name="eventKey">The event to unsubscribe from.</param>
		/// <param name="subscriber">The receiver of the event to unsubscribe.</param>
		public void Unsubscribe(TKey eventKey, IKeyedEventSubscriber<TKey> subscriber)
		{
			if (SupportsEvent(eventKey) && subscriber != null)
				m_handlers.RemoveHandler(eventKey, subscriber.OnEvent);
		}
		
		/// <summary>
		/// Checks if this publisher supports a specified event.
		/// </summary>
		/// <param name="eventKey">The key of the event to check the support of</param>
		/// <returns>True if it does support the event, else false.</returns>
		public bool SupportsEvent(TKey eventKey)
		{
			foreach (TKey key in m_eventKeys)
			{
				if (key.Equals(eventKey))
				{
					return true;
				}
			}
			
			return false;
		}
		
		#endregion

		#region Public methods
		
		/// <summary>
		/// Raises the event with the given key synchronously, on the calling thread.
		/// </summary>
		/// <param name="eventKey">The event to publish (raise)</param>
		/// <param name="sender">The source of the event raising, or the publisher</param>
		/// <param name="args">The args to pass with the event; subscribers receive them as the
		/// inner args of a <see cref="KeyedEventArgs{TKey}"/>.</param>
		public virtual void Fire(TKey eventKey, object sender, EventArgs args)
		{
			this.Fire(eventKey, sender, args, false);
		}
		
		/// <summary>
		/// Raises the event with the given key, either synchronously or asynchronously.
		/// </summary>
		/// <param name="eventKey">The event to publish (raise)</param>
		/// <param name="sender">The source of the event raising, or the publisher</param>
		/// <param name="args">The args to pass with the event; subscribers receive them as the
		/// inner args of a <see cref="KeyedEventArgs{TKey}"/>.</param>
		/// <param name="asynchronous">If true, every subscriber is notified on its own thread,
		/// else all are notified on the thread that calls Fire.</param>
		public virtual void Fire(TKey eventKey, object sender, EventArgs args, bool asynchronous)
		{
			m_handlers.Fire(eventKey, sender, args, asynchronous);
		}
		
		#endregion
	}
}
