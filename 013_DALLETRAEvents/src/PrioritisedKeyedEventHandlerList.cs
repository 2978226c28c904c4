using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace DALLETRA.Events
{
	/// <summary>
	/// A specialised keyed event handler list class that supports priority-based execution of event handlers.
	/// </summary>
	/// <typeparam name="TKey"></typeparam>
	/// <typeparam name="TPriority"></typeparam>
	[Serializable]
	public class PrioritisedKeyedEventHandlerList<TKey,TPriority>:KeyedEventHandlerList<TKey>
		where TPriority:IComparable
	{
		/// <summary>
		/// Shared by every instance of the same closed generic type; it keeps no state, so sharing
		/// it is harmless.
		/// </summary>
		static NullLastComparer<TPriority> s_priorityComparer = new NullLastComparer<TPriority>();
		
		[Serializable]
		private struct PriorityHandler
		{
			public TPriority Priority{get;set;}
			public GenericEventHandler<object,KeyedEventArgs<TKey>> Handler{get;set;}
		}
		
		/// <summary>
		/// The sorted composite delegate for each key; it is what Fire invokes.
		/// </summary>
		[NonSerialized]
		Dictionary<TKey,GenericEventHandler<object,KeyedEventArgs<TKey>>> m_prioritisedHandlers = new Dictionary<TKey, GenericEventHandler<object,KeyedEventArgs<TKey>>>();
		
		/// <summary>
		/// Per-key registrations with their priorities, kept so the composite can be rebuilt in
		/// order. It hides the base field of the same name, so base storage is left empty.
		/// Like the base storage, it is not serialized.
		/// </summary>
		[NonSerialized]
		private Dictionary<TKey,List<PriorityHandler>> m_handlers = new Dictionary<TKey, List<PriorityHandler>>();

		/// <summary>
		/// Constructor
		/// </summary>
		public PrioritisedKeyedEventHandlerList():base(){}
		
		#region Public Methods

		/// <summary>
		/// Adds an event handler to the list of event handlers for an event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="handler">The event handler to add.</param>
		public override void AddHandler(TKey eventKey, GenericEventHandler<object,KeyedEventArgs<TKey>> handler)
		{
			// Handlers added without a priority get default(TPriority), which for a reference type
			// is null and so sorts last.
			this.AddHandler(eventKey, default(TPriority), handler);
		}
		
		/// <summary>
		/// Adds an event handler to the list of event handlers for an event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="priority">The priority to execute the event handler with.</param>
		/// <param name="handler">The event handler to add.</param>
		public void AddHandler(TKey eventKey, TPriority priority, GenericEventHandler<object,KeyedEventArgs<TKey>> handler)
		{
			if(handler == null)	return;
			
			lock(m_handlers)
			{
				List<PriorityHandler> priorityHandlers;
				
				PriorityHandler priorityHandler = new PriorityHandler(){Priority = priority, Handler = handler};
				
				if(!m_handlers.TryGetValue(eventKey, out priorityHandlers))
				{
					priorityHandlers = new List<PriorityHandler>();
					m_handlers[eventKey] = priorityHandlers;
				}
				priorityHandlers.Add(priorityHandler);
				// The composite is rebuilt from the whole list on every add, so the cost grows
				// with the handler count.
				m_prioritisedHandlers[eventKey] = CreateSortedCompositeHandler(priorityHandlers);
			}
		}
		
		/// <summary>
		/// Removes an event handler from the list of event handlers for an event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="handler">The event handler to remove.</param>
		public override void RemoveHandler(TKey eventKey, GenericEventHandler<object,KeyedEventArgs<TKey>> handler)
		{
			// Matches only a registration made with default(TPriority), not one added with an
			// explicit priority.
			this.RemoveHandler(eventKey, default(TPriority), handler);
		}
		
		/// <summary>
		/// Removes an event handler and its associated prioritisation from the list of event handlers for an event with the specified event key.
		/// </summary>
		/// <param name="eventKey">The event key.</param>
		/// <param name="priority">The priority the event was executed with.</param>
		/// <param name="handler">The event handler to remove.</param>
		public void RemoveHandler(TKey eventKey, TPriority priority, GenericEventHandler<object,KeyedEventArgs<TKey>> handler)
		{
			lock (m_handlers)
			{
				if(m_handlers.ContainsKey(eventKey))
				{
					List<PriorityHandler> priorityHandlers = m_handlers[eventKey];
					// Picks the last registration with this priority and handler. Being a struct,
					// an empty default has a null Handler when nothing matches.
					PriorityHandler priorityHandler = priorityHandlers.LastOrDefault(ph => PrioritiesAreEqual(ph.Priority, priority) && ph.Handler == handler);
					
					// With a null handler and no match this is still true, but then Remove finds
					// no entry and the list is unchanged.
					if(priorityHandler.Handler == handler)
					{
						priorityHandlers.Remove(priorityHandler);
						
						if(priorityHandlers.Count == 0)
							m_handlers.Remove(eventKey);
						
						if(m_prioritisedHandlers.ContainsKey(eventKey))
							m_prioritisedHandlers[eventKey] = (GenericEventHandler<object,KeyedEventArgs<TKey>>)Delegate.Remove(m_prioritisedHandlers[eventKey],handler);
					}
				}
			}
		}
		
		private static bool PrioritiesAreEqual(TPriority priority1, TPriority priority2)
		{
			return EqualityComparer<TPriority>.Default.Equals(priority1, priority2);
		}
		
		#endregion Public Methods
		
		#region Protected Members
		
		/// <summary>
		/// Gets the composite handler delegate for a given event.
		/// </summary>
		/// <param name="eventKey">The event key to get the composite delegate for.</param>
		/// <param name="handler">If the event key is found, the composite delegate, otherwise null.</param>
		/// <returns>True if the eventKey is found, otherwise false.</returns>
		protected override bool TryGetHandler(TKey eventKey, out GenericEventHandler<object,KeyedEventArgs<TKey>> handler)
		{
			// Takes the same lock as every writer, so a read cannot overlap an add or remove on
			// another thread.
			lock(m_handlers)
				return m_prioritisedHandlers.TryGetValue(eventKey, out handler);
		}
		
		/// <summary>
		/// Clears all registered event handlers for all events.
		/// </summary>
		public override void Clear()
		{
			lock(m_handlers)
			{
				m_prioritisedHandlers.Clear();
				m_handlers.Clear();
			}
		}
		
		#endregion Protected Members
		
		#region Private Methods
		
		private GenericEventHandler<object,KeyedEventArgs<TKey>> CreateSortedCompositeHandler(List<PriorityHandler> priorityHandlers)
		{
			// List.Sort is not stable, so handlers with equal priority may not keep their
			// registration order. Example: priorities 2, null, 1 run in the order 1, 2, null.
			priorityHandlers.Sort(Compare);
			
			// Starting from null and adding each handler in turn gives one multicast delegate in
			// the sorted order.
			GenericEventHandler<object,KeyedEventArgs<TKey>> gehandler = null;
			foreach(PriorityHandler ph in priorityHandlers)
				gehandler += ph.Handler;
			
			return gehandler;
		}
		
		private int Compare(PriorityHandler handler1, PriorityHandler handler2)
		{
			return s_priorityComparer.Compare(handler1.Priority, handler2.Priority);
		}
		
		#endregion Private Methods

		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			m_prioritisedHandlers = new Dictionary<TKey, GenericEventHandler<object,KeyedEventArgs<TKey>>>();
			m_handlers = new Dictionary<TKey, List<PriorityHandler>>();
		}
	}
}
