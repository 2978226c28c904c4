namespace DALLETRA.Events
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.Serialization;
	
	/// <summary>
	/// Represents a collection of Multicast event-handlers that supports fast concurrent
	/// combining and removal of event handlers.
	/// </summary>
	[Serializable]
	public class KeyedEventHandlerList<TKey> : KeyedEventHandlerListBase<TKey>
	{
		/// <summary>
		/// Holds one multicast delegate per key; this dictionary is also the lock object.
		/// Subscriptions are not serialized: subscribers resubscribe once they are deserialized.
		/// </summary>
		[NonSerialized]
		private Dictionary<TKey, GenericEventHandler<object,KeyedEventArgs<TKey>>> m_handlers
			= new Dictionary<TKey, GenericEventHandler<object,KeyedEventArgs<TKey>>>();

		/// <summary>
		/// Creates a new KeyedEventHandlerList object.
		/// </summary>
		public KeyedEventHandlerList() : base()
		{
			// no op
		}
		
#region Public methods

		/// <summary>
		/// Adds an event handler to the list of event handlers for an event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="handler">The event handler to add.</param>
		public override void AddHandler(TKey eventKey, GenericEventHandler<object,KeyedEventArgs<TKey>> handler)
		{
			// A null handler is ignored, so a stored delegate can only be null after every handler
			// is removed.
			if(handler == null)	return;
			
			lock (m_handlers)
			{
				// If more than one location registers for the same event, we generate a multicast delegate.
				if (m_handlers.ContainsKey(eventKey))
					m_handlers[eventKey] = (GenericEventHandler<object,KeyedEventArgs<TKey>>) Delegate.Combine(m_handlers[eventKey], handler);
				else
					m_handlers.Add(eventKey, handler);
			}
		}
		
		/// <summary>
		/// Removes an event handler from the list of event handlers for an event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="handler">The event handler to remove.</param>
		public override void RemoveHandler(TKey eventKey, GenericEventHandler<object,KeyedEventArgs<TKey>> handler)
		{
			lock (m_handlers)
			{
				// Removing the last handler leaves the key mapped to null, so TryGetHandler still
				// returns true with a null handler.
				if (m_handlers.ContainsKey(eventKey))
					m_handlers[eventKey] = (GenericEventHandler<object,KeyedEventArgs<TKey>>) Delegate.Remove(m_handlers[eventKey], handler);
			}
		}
		
		/// <summary>
		/// Gets the event handler for the event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="handler">If eventKey found, the event handler, else null</param>
		/// <returns>True if matching eventKey, else false.</returns>
		protected override bool TryGetHandler(TKey eventKey, out GenericEventHandler<object,KeyedEventArgs<TKey>> handler)
		{
			lock (m_handlers)
			{
				// Checks if there is any handler for the event and finds it.
				return m_handlers.TryGetValue(eventKey, out handler);
			}
		}
		
		/// <summary>
		/// Removes all event handlers in this list.
		/// </summary>
		public override void Clear()
		{
			lock (m_handlers)
			{
				m_handlers.Clear();
			}
		}

#endregion Public methods

		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			m_handlers = new Dictionary<TKey, GenericEventHandler<object,KeyedEventArgs<TKey>>>();
		}
	}
}
