using System;

namespace DALLETRA.Events
{
	///<summary>Generic interface for a keyed event.</summary>
	public interface IKeyedDataEventSubscriber<TKey>
	{
		///<summary>Processes an event with the associated data in a <see cref="KeyedEventArgs{TKey, TData}"/> container.</summary>
        /// <typeparam name="TData">The type of the data within the <paramref name="args"/> container.</typeparam>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="args">A <see cref="KeyedEventArgs{TKey, TData}"/> container containing the event data to process along with additional notification information.</param>
		void OnEvent<TData>(object sender, KeyedEventArgs<TKey, TData> args);
	}
}
