using System;

namespace DALLETRA.Events
{
	///<summary>Generic interface for a keyed event.</summary>
	public interface IKeyedEventSubscriber<TKey>
	{
		///<summary>Processes an event.</summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="args">A <see cref="KeyedEventArgs{TKey}"/> containing the key of the raised event.</param>
		void OnEvent(object sender, KeyedEventArgs<TKey> args);
	}
}
