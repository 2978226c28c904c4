namespace DALLETRA.Events
{
	using System;
	using System.Linq;
	
	/// <summary>
	/// Represents the root class for a collection of Multicast event-handlers that supports fast concurrent
	/// combining and removal of event handlers.
	/// </summary>
	[Serializable]
	public abstract class KeyedEventHandlerListBase<TKey>
	{
		/// <summary>
		/// Creates a new KeyedEventHandlerListBase object.
		/// </summary>
		protected KeyedEventHandlerListBase()
		{
			// no op
		}
		
#region Public methods

		/// <summary>
		/// Adds an event handler to the list of event handlers for an event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="handler">The event handler to add.</param>
		public abstract void AddHandler(TKey eventKey, GenericEventHandler<object,KeyedEventArgs<TKey>> handler);
		
		/// <summary>
		/// Removes an event handler from the list of event handlers for an event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="handler">The event handler to remove.</param>
		public abstract void RemoveHandler(TKey eventKey, GenericEventHandler<object,KeyedEventArgs<TKey>> handler);
		
		/// <summary>
		/// Gets the event handler for the event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="handler">If eventKey found, the event handler, else null</param>
		/// <returns>True if matching eventKey, else false.</returns>
		protected abstract bool TryGetHandler(TKey eventKey, out GenericEventHandler<object,KeyedEventArgs<TKey>> handler);
		
		/// <summary>
		/// Removes all event handlers in this list.
		/// </summary>
		public abstract void Clear();
		
		/// <summary>
		/// Does a synchronous fire of the event with the given key
		/// </summary>
		/// <param name="eventKey">The event key to fire</param>
		/// <param name="sender">The source of the event</param>
		/// <param name="args">Associated data param</param>
		public void Fire(TKey eventKey, object sender, EventArgs args)
		{
			// The single-threaded default: handlers run on the caller's thread.
			this.Fire(eventKey, sender, args, false);
		}
		
		/// <summary>
		/// Fires the event with the given key in the specified manner (either 
		/// synchronously or asynchronously)
		/// </summary>
		/// <param name="eventKey">The event key to fire</param>
		/// <param name="sender">The source of the event</param>
		/// <param name="args">Associated data param</param>
		/// <param name="asynchronous">If true, the event fires asynchronously, else
		/// it fires synchronously</param>
		public void Fire(TKey eventKey, object sender, EventArgs args, bool asynchronous)
		{
			GenericEventHandler<object,KeyedEventArgs<TKey>> handler;
			// A key with no entry is skipped without building KeyedEventArgs.
			if (TryGetHandler(eventKey, out handler))
			{
				
				// The caller's args are wrapped so each handler can read which key fired.
				KeyedEventArgs<TKey> keyedArgs = new KeyedEventArgs<TKey>(eventKey, args);
				
				if (asynchronous)
					EventHelper.FireAsync(handler, sender, keyedArgs);
				else
					EventHelper.Fire(handler, sender, keyedArgs);
			}
		}
#endregion Public methods
	}
}
