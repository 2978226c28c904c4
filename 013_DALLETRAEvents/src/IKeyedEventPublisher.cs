namespace DALLETRA.Events
{
	/// <summary>public interface to a keyed event publisher that notifies subscribers of an event by its key.</summary>
	public interface IKeyedEventPublisher<TKey>
	{
		///<summary>Adds a subscriber that is to receive event notifications.</summary>
		///<param name="subscriber">Subscriber that is to receive event notifications.</param>
		void Subscribe (TKey eventKey, IKeyedEventSubscriber<TKey> subscriber);
		
		///<summary>Removes a subscriber to either event notifications.</summary>
		///<param name="subscriber">Subscriber to remove from the notification list.</param>
		void Unsubscribe (TKey eventKey, IKeyedEventSubscriber<TKey> subscriber);
		
		///<summary>Allows polling to test if the specified event is supported.</summary>
		///<param name="eventKey">The event to check for support.</param>
		///<returns>Returns true if the event is supported, otherwise false.</returns>
		bool SupportsEvent(TKey eventKey);
	}
}
