namespace DALLETRA.Events
{
	using System;

	/// <summary>
	/// Publishes keyed events to the subscribers of each key in order of their priority, the lowest
	/// priority value first. Subscribers added without a priority get default(TPriority).
	/// </summary>
	/// <typeparam name="TKey">The type of the event keys.</typeparam>
	/// <typeparam name="TPriority">The type of the subscription priorities.</typeparam>
	[Serializable]
	public class PrioritisedKeyedEventPublisher<TKey,TPriority> : KeyedEventPublisherBase<TKey>, IPrioritisedKeyedEventPublisher<TKey,TPriority>
		where TPriority : IComparable
	{
		/// <summary>
		/// The same list the base class fires through, kept typed for the prioritised calls.
		/// </summary>
		private readonly PrioritisedKeyedEventHandlerList<TKey,TPriority> m_prioritisedHandlers;
		
		/// <summary>
		/// Constructor for a prioritised event publisher.
		/// </summary>
		/// <param name="eventKeys">All keys that will be published from this publisher.</param>
		public PrioritisedKeyedEventPublisher(params TKey[] eventKeys)
			: this(new PrioritisedKeyedEventHandlerList<TKey,TPriority>(), eventKeys)
		{
			// no op
		}
		
		private PrioritisedKeyedEventPublisher(PrioritisedKeyedEventHandlerList<TKey,TPriority> handlers, TKey[] eventKeys)
			: base(handlers, eventKeys)
		{
			m_prioritisedHandlers = handlers;
		}
		
		#region IPrioritisedKeyedEventPublisher<TKey,TPriority> Members
		
		/// <summary>
		/// Subscribes a receiver of the event to the event with the given priority. Subscribing to
		/// an unsupported key or with a null subscriber is ignored.
		/// </summary>
		/// <param name="eventKey">The event to subscribe to.</param>
		/// <param name="priority">The priority with which the receiver is notified.</param>
		/// <param name="subscriber">The receiver of the event.</param>
		public void Subscribe(TKey eventKey, TPriority priority, IKeyedEventSubscriber<TKey> subscriber)
		{
			if (SupportsEvent(eventKey) && subscriber != null)
				m_prioritisedHandlers.AddHandler(eventKey, priority, subscriber.OnEvent);
		}
		
		/// <summary>
		/// Unsubscribes a receiver of the event that subscribed with the given priority.
		/// </summary>
		/// <param name="eventKey">The event to unsubscribe from.</param>
		/// <param name="priority">The priority the receiver subscribed with.</param>
		/// <param name="subscriber">The receiver of the event to unsubscribe.</param>
		public void Unsubscribe(TKey eventKey, TPriority priority, IKeyedEventSubscriber<TKey> subscriber)
		{
			if (SupportsEvent(eventKey) && subscriber != null)
				m_prioritisedHandlers.RemoveHandler(eventKey, priority, subscriber.OnEvent);
		}
		
		#endregion
	}
}
