namespace DALLETRA.Events
{
	///<summary>Public event extension that allows event data to be sent.</summary>
	public interface IDataEventPublisher
	{
		///<summary>Adds a subscriber that is to receive data event notifications.</summary>
		///<param name="subscriber">Subscriber that is to receive data event notifications.</param>
		void Subscribe(IDataEventSubscriber subscriber);
		
		///<summary>Removes a subscriber to data event notifications.</summary>
		///<param name="subscriber">Subscriber to remove from the notification list.</param>
		void Unsubscribe(IDataEventSubscriber subscriber);
	}
}
