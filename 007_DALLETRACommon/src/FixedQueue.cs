using System;
using System.Collections;
using System.Collections.Generic;

namespace DALLETRA.Common
{
    /// <summary>
    /// Represents a queue of objects with a fixed capacity.  
    /// When an item is added to a full queue, the oldest items are dropped so that the capacity is not exceeded.
    /// </summary>    
    [Serializable]
    public class FixedQueue<T> : IEnumerable<T>, ICollection
    {
        /// <summary>
        /// The initial capacity.
        /// </summary>
        private int m_capacity;

        /// <summary>
        /// Creates a new queue with a capacity of 1.
        /// </summary>
        public FixedQueue()
            : this(1)
        {            
        }
        
        /// <summary>
        /// The underlying queue that holds the data.
        /// </summary>
        private Queue<T> m_queue = new Queue<T>();

        /// <summary>
        /// Creates a new queue with the given capacity.
        /// </summary>
        /// <param name="capacity"></param>
        public FixedQueue(int capacity)
        {
            // Goes through the setter so a capacity of zero or less throws from the constructor as
            // well.
            Capacity = capacity;
        }

        /// <summary>
        /// Gets the capacity of the queue.
        /// </summary>
        public int Capacity
        {
            get { return m_capacity; }
            set
            {
                if (value <= 0)
                {
                    throw new ArgumentOutOfRangeException("value", "The capacity must be greater than zero.");
                }

                m_capacity = value;                
                
                // Lowering the capacity drops the oldest items at once; 5 items with new capacity
                // 3 leave the newest 3.
                Trim(value);
            }
        }

        /// <summary>
        /// Trims the queue down to the given capacity.
        /// </summary>
        /// <param name="capacity">The value to trim down to.</param>
        private void Trim(int capacity)
        {
            // Enqueue passes capacity minus one, so with capacity 1 this branch empties the queue
            // before adding.
            if (capacity == 0)
            {
                Clear();
                return;
            }

            if (capacity > 0)
            {
                while (m_queue.Count > capacity)
                {
                    m_queue.Dequeue();
                }
            }            
        }

        /// <summary>
        /// Adds an item to the queue, dropping the oldest items so that the capacity is not exceeded.
        /// </summary>
        /// <param name="item">The new item.</param>
        public void Enqueue(T item)
        {
            // Trims to one below capacity to make room: capacity 3 holding 3 items drops the
            // oldest, then adds, leaving 3.
            int capacity = Capacity - 1;
            // Capacity is always at least 1, so this always holds and the item is always added.
            if (capacity >= 0)
            {
                Trim(capacity);

                m_queue.Enqueue(item);
            }
        }        

        /// <summary>
        /// Gets and removes the top item from the queue.  This will throw if the queue is empty.
        /// </summary>
        /// <returns>The item at the front of the queue.</returns>
        public T Dequeue()
        {
            // Same as Queue: throws InvalidOperationException when the queue is empty.
            return m_queue.Dequeue();
        }

        /// <summary>
        /// Clears the queue.
        /// </summary>
        public void Clear()
        {
            m_queue.Clear();
        }

        /// <summary>
        /// Tests if the queue contains an item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(T item)
        {
            return m_queue.Contains(item);
        }

        /// <summary>
        /// Gets the first item in the queue without removing it.
        /// </summary>
        /// <returns>The first item in the queue.</returns>
        public T Peek()
        {
            return m_queue.Peek();
        }

        /// <summary>
        /// Converts the queue to an array.  Note that memory is copied and this can be very intense and slow with solid copies with a very large queue.  Only use if you need an array of the object.
        /// </summary>
        /// <returns>An array of object that represents the queue at the time it was taken.</returns>
        public T[] ToArray()
        {
            return m_queue.ToArray();
        }

        #region IEnumerable<T> Members

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {            
            return m_queue.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_queue.GetEnumerator();
        }

        #endregion

        #region ICollection Members

        /// <summary>
        /// Copies the items of the queue to an array, starting at the given index.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        public void CopyTo(System.Array array, int index)
        {
            ((ICollection)m_queue).CopyTo(array, index);
        }

        public int Count
        {
            get { return m_queue.Count; }
        }

        public bool IsSynchronized
        {
            get { return ((ICollection)m_queue).IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return ((ICollection)m_queue).SyncRoot; }
        }

        #endregion
    }
}
