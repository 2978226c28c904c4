using System;

namespace DALLETRA.Events
{
	/// <summary>Generic data interface for an event.</summary>
	public interface IDataEventSubscriber
	{
		/// <summary>Processes an event with the data in a <see cref="EventArgs{TData}"/> container.</summary>
        /// <typeparam name="TData">The type of the data within the <paramref name="args"/> container.</typeparam>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="args">A <see cref="EventArgs{TData}"/> container containing the event data.</param>
		void OnEvent<TData>(object sender, EventArgs<TData> args);
	}
}
