using System;

namespace DALLETRA.Events
{
	/// <summary>public interface to a prioritised keyed event publisher.</summary>
	/// <remarks>This interface repeats the <see cref="IKeyedEventPublisher{TKey}"/> interface,
	/// so using this interface means replacing references to that interface by this one.</remarks>
	public interface IPrioritisedKeyedEventPublisher<TKey, TPriority> : IKeyedEventPublisher<TKey> where TPriority : IComparable
	{
		/// <summary>Adds a subscriber that is to receive event notifications.</summary>
		/// <param name="subscriber">Subscriber that is to receive event notifications.</param>
		void Subscribe (TKey eventKey, TPriority priority, IKeyedEventSubscriber<TKey> subscriber);

		/// <summary>Removes a subscriber to event notifications.</summary>
		/// <param name="subscriber">Subscriber to remove from the notification list.</param>
		void Unsubscribe (TKey eventKey, TPriority priority, IKeyedEventSubscriber<TKey> subscriber);
	}
}
