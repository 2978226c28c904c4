namespace DALLETRA.Events
{
	///<summary>Public event extension that allows event notifications with data to be sent.</summary>
	public interface IKeyedDataEventPublisher<TKey>
	{
		///<summary>Adds a subscriber that is to receive event notifications.</summary>
		///<param name="subscriber">Subscriber that is to receive event notifications.</param>
		void Subscribe(TKey eventKey, IKeyedDataEventSubscriber<TKey> subscriber);
		
		///<summary>Removes a subscriber to either event notifications.</summary>
		///<param name="subscriber">Subscriber to remove from the notification list.</param>
		void Unsubscribe(TKey eventKey, IKeyedDataEventSubscriber<TKey> subscriber);
		
		///<summary>Allows polling to test if the specified event is supported.</summary>
		///<param name="eventKey">The event to check for support.</param>
		///<returns>Returns true if the event is supported, otherwise false.</returns>
		bool SupportsEvent(TKey eventKey);
	}
}
