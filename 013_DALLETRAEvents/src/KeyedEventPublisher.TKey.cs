namespace DALLETRA.Events
{
	using System;

	/// <summary>
	/// Publishes keyed events to the subscribers of each key, in the order they subscribed.
	/// </summary>
	/// <typeparam name="TKey">The type of the event keys.</typeparam>
	[Serializable]
	public class KeyedEventPublisher<TKey> : KeyedEventPublisherBase<TKey>
	{
		/// <summary>
		/// Constructor for an event publisher.
		/// </summary>
		/// <param name="eventKeys">All keys that will be published from this publisher.</param>
		public KeyedEventPublisher(params TKey[] eventKeys)
			: base(new KeyedEventHandlerList<TKey>(), eventKeys)
		{
			// no op
		}
	}
}
