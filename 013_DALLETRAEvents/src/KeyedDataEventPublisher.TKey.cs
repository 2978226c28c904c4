namespace DALLETRA.Events
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	// Fully decoupled event mechanism: a publisher (someone raising the event) is
	// decoupled from subscribers (those that subscribe as handlers to the event and receive notifications)
	// However, we need some common definition mechanism for events to read between the lines as if
	// they were a public contract. All events here have:
	// - a sender - the object that raised the event
	// - EventArgs<T> - the data associated with it
	
	[Serializable]
	public class KeyedDataEventPublisher<TKey> : IKeyedDataEventPublisher<TKey>
	{
		#region Private Fields
		
		/// <summary>
		/// Null keys are stripped in the constructor, so this array never holds null.
		/// </summary>
		private readonly TKey[] m_eventKeys;
		/// <summary>
		/// Maps each key to its subscribers in the order they subscribed; this dictionary is also
		/// the lock object for every access.
		/// </summary>
		private Dictionary<TKey, List<IKeyedDataEventSubscriber<TKey>>> m_subscribers = new Dictionary<TKey, List<IKeyedDataEventSubscriber<TKey>>>();
		
		#endregion

		#region Constructors
		
		/// <summary>
		/// Constructor for an event publisher.
		/// </summary>
		/// <param name="eventKeys">All keys that will be published from this publisher.</param>
		public KeyedDataEventPublisher(params TKey[] eventKeys)
		{
			List<TKey> keys = new List<TKey>(eventKeys);
			// Removing nulls here lets SupportsEvent call Equals on each stored key without a null
			// check.
			keys.RemoveAll(key => key == null);
			
			m_eventKeys = keys.ToArray();
		}
		
		/// <summary>
		/// Subscribes a receiver of the event to the event.
		/// </summary>
		/// <param name="eventKey">The event to subscribe to.</param>
		/// <param name="subscriber">The receiver of the event.</param>
		public void Subscribe(TKey eventKey, IKeyedDataEventSubscriber<TKey> subscriber)
		{
			// Subscribing to an unsupported key or with a null subscriber is silently ignored. The
			// same subscriber added twice is held twice and notified twice.
			if (SupportsEvent(eventKey) && subscriber != null)
			{
				lock (m_subscribers)
				{
					// The list for a key is created on first subscription and is never removed,
					// even after it empties.
					if (!m_subscribers.ContainsKey(eventKey))
					{
						m_subscribers.Add(eventKey, new List<IKeyedDataEventSubscriber<TKey>>());
					}
					
					m_subscribers[eventKey].Add(subscriber);
				}
			}
		}
		
		/// <summary>
		/// Unsubscribes a receiver of the event.
		/// </summary>
		/// <param name="eventKey">The event to unsubscribe from.</param>
		/// <param name="subscriber">The receiver of the event to unsubscribe.</param>
		public void Unsubscribe(TKey eventKey, IKeyedDataEventSubscriber<TKey> subscriber)
		{
			// Only the first matching entry is removed, so a subscriber added twice needs two
			// calls.
			if (SupportsEvent(eventKey))
			{
				lock (m_subscribers)
				{
					if (m_subscribers.ContainsKey(eventKey))
					{
						m_subscribers[eventKey].Remove(subscriber);
					}
				}
			}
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
				// Equality is tested on the stored key, so a null eventKey returns false rather
				// than throwing.
				if (key.Equals(eventKey))
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// The event method to raise the event with a given set of strongly-typed data.
		/// </summary>
		/// <param name="eventKey">The event to publish (raise)</param>
		/// <param name="sender">The source of the event raising, or the publisher</param>
		/// <param name="args">The data to pass with the event, which will be encapsulated
		/// into the args passed to the OnEvent method for all subscribers who listen to the event.</param>
		public virtual void Fire<TData>(TKey eventKey, object sender, EventArgs<TData> args)
		{
			this.Fire(eventKey, sender, args, false);
		}
		
		/// <summary>
		/// The event method to raise the event with a given set of strongly-typed data, either synchronously
		/// or asynchronously.
		/// </summary>
		/// <param name="eventKey">The event to publish (raise)</param>
		/// <param name="sender">The source of the event raising, or the publisher</param>
		/// <param name="args">The data to pass with the event, which will be encapsulated
		/// into the args passed to the OnEvent method for all subscribers who listen to the event.</param>
		/// <param name="asynchronous">If true, all event handlers will run asynchronously (in their own parallel threads),
		/// else they will execute synchronously, all on the same thread that calls the Fire method.</param>
		public virtual void Fire<TData>(TKey eventKey, object sender, EventArgs<TData> args, bool asynchronous)
		{
			// The lock stays held while handlers run, so with the synchronous path a handler that
			// subscribes or unsubscribes on another thread blocks until Fire returns.
			lock (m_subscribers)
			{
				// Firing a key with no subscribers, or an unsupported key, does nothing.
				if (m_subscribers.ContainsKey(eventKey))
				{
					List<IKeyedDataEventSubscriber<TKey>> subscribers = m_subscribers[eventKey];
					
					EventFire fireDelegate;
					if (asynchronous)
						fireDelegate = EventHelper.UnsafeFireAsync;
					else
						fireDelegate = EventHelper.UnsafeFire;
					
					// Each subscriber gets its own KeyedEventArgs wrapping the same args instance,
					// so changes a handler makes to args are seen by the others.
					subscribers.ToList().ForEach(subscriber =>
					                    {
					                    	// Binding through the private OnEvent<TData> delegate
					                    	// makes the generic subscriber method a Delegate that
					                    	// EventHelper can invoke.
					                    	OnEvent<TData> handler = subscriber.OnEvent;
					                    	
					                    	fireDelegate(handler, sender, new KeyedEventArgs<TKey, TData>(eventKey, args));
					                    });
				}
			}
		}

		/// <summary>
		/// Matches the shape of EventHelper.UnsafeFire and UnsafeFireAsync so one of them can be
		/// picked once per call.
		/// </summary>
		private delegate void EventFire(Delegate del, params object[] args);
		private delegate void OnEvent<TData>(object sender, KeyedEventArgs<TKey,TData> args);
		#endregion
	}

}
