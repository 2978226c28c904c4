using System;

namespace DALLETRA.Events
{
	/// <summary>
	/// Event args that carry a single strongly-typed piece of data.
	/// </summary>
	/// <typeparam name="TData">The type of the data carried by the event.</typeparam>
	[Serializable]
	public class EventArgs<TData> : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="data">The data of this event.</param>
		public EventArgs(TData data)
		{
			Data = data;
		}

		/// <summary>
		/// The data of this event.
		/// </summary>
		public TData Data{get; private set;}
	}
}
