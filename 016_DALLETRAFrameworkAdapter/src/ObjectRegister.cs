using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace DALLETRA.FrameworkAdapter
{
	/// <summary>
	/// Keeps track of generically-typed objects by assigning them an integer key for use in retrieval.
	/// </summary>
	internal sealed class ObjectRegister
	{
		/// <summary>
		/// Starts at 0 and is pre-incremented, so the first id is 1 and 0 is never issued.
		/// </summary>
		private int m_nextId;
		private Dictionary<int, object> m_items = new Dictionary<int, object>();


		/// <summary>
		/// Adds a new object to the collection and returns an integer key by which it can be accessed.
		/// </summary>
		public int Register(object obj)
		{
			// Taken outside the lock; Interlocked keeps ids unique across threads.
			var id = this.GetNextId();

			lock (m_items)
			{
				m_items[id] = obj;
			}

			return id;
		}


		/// <summary>
		/// Returns a unique id to assign to the next object to be added to the collection.
		/// </summary>
		private int GetNextId()
		{
			return Interlocked.Increment(ref m_nextId);
		}


		/// <summary>
		/// Retrieves a previously-registered object from the collection.
		/// </summary>
		public object TryGetRegisteredItem(int id)
		{
			lock (m_items)
			{
				object obj;
				// Returns null both for unknown ids and for an item registered as null.
				return m_items.TryGetValue(id, out obj) ? obj : null;
			}
		}


		/// <summary>
		/// Removes an object from the collection, disposing it if it's disposable.
		/// </summary>
		public void DeregisterItem(int id)
		{
			object obj;

			lock (m_items)
			{
				if (!m_items.TryGetValue(id, out obj))
					return;

				// Removed under the lock, disposed outside it so a slow Dispose does not block
				// other callers.
				m_items.Remove(id);
			}

			var disposable = obj as IDisposable;
			if (disposable != null)
				disposable.Dispose();
		}


		/// <summary>
		/// Removes the element at each key in the collection and then clears the collection,
		/// disposing any such objects that are disposable.
		/// </summary>
		public void DiscardAllRegisteredItems()
		{
			IDisposable[] disposables;

			lock (m_items)
			{
				// Snapshot taken before Clear so disposal runs outside the lock.
				disposables = m_items.Values.OfType<IDisposable>().ToArray();
				m_items.Clear();
			}

			foreach (var disposable in disposables)
			{
				disposable.Dispose();
			}
		}
	}
}
