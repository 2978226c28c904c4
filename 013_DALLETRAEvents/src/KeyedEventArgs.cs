using System;

namespace DALLETRA.Events
{
	/// <summary>
	/// Possible interface for the EventArgs passed to a keyed event.
	/// </summary>
	/// <typeparam name="TKey">The event key.</typeparam>
	[Serializable]
	public class KeyedEventArgs<TKey> : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key">The key of this event.</param>
		/// <param name="innerEventArgs">The args of this keyed event.</param>
		public KeyedEventArgs(TKey key, EventArgs innerEventArgs)
		{
			// InnerEventArgs holds the caller's args exactly as given, including null.
			Key = key;
			InnerEventArgs = innerEventArgs;
		}

		/// <summary>
		/// The event key
		/// </summary>
		public TKey Key{get; private set;}

		/// <summary>
		/// The contained event args.
		/// </summary>
		public EventArgs InnerEventArgs{get; private set;}
	}
		
	/// <summary>
	/// Possible interface for the EventArgs passed to a keyed event.
	/// </summary>
	/// <typeparam name="TKey">The event key.</typeparam>
	[Serializable]
	public class KeyedEventArgs<TKey,TData> : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="key">The key of this event.</param>
		/// <param name="data">The data of this keyed event.</param>
		public KeyedEventArgs(TKey key, EventArgs<TData> data)
		{
			// Data is the caller's typed args instance, shared by every handler of a single fire.
			Key = key;
			Data = data;
		}

		/// <summary>
		/// The event key
		/// </summary>
		public TKey Key{get; private set;}

		/// <summary>
		/// The contained event args.
		/// </summary>
		public EventArgs<TData> Data{get; private set;}
	}
}
