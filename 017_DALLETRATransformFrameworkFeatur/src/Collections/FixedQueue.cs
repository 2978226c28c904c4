using System;
using System.ComponentModel;
using System.Linq;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TypeBrowser;

namespace DALLETRA.TransformFramework.Features.Collections
{
    /// <summary>
    /// When an incoming object is received the instance is stored.
    /// When executed, or all objects are stored in the <see cref="Store{T}"/>
    /// instance, the previously stored object instances are outputted.
    /// All objects stored by this class are of the same type and equal to or less 
    /// than the value of the <see cref="Capacity"/> property.
    /// </summary>
    /// <typeparam name="T">
    /// <para type="description">
    /// The type of the instance to add through the <see cref="Store{T}.AddPlug"/>
    /// and output through the SingleOutput <see cref="Socket{T}"/>
    /// and Out <see cref="Socket{T}"/>.</para>
    /// </typeparam>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_FixedQueue",
        DescriptionKey = "Description_FixedQueue")]
    [GenericParameter("T", typeof(TextResources), "GPD_FixedQueue_T")]
    [FeatureConnectorDescription("Capacity", typeof(TextResources), "FCD_FixedQueue_Capacity")]
    public class FixedQueue<T> : Queue<T>
    {
        /// <summary>
        /// The queue object to store the data in.
        /// </summary>
        [NonSerialized]
        private volatile DALLETRA.Common.FixedQueue<T> m_queue;

        /// <remarks>
        /// Keep publically accessible property to access the default value so the
        /// internal property can be used for queue operations.
        /// </remarks>
        private Int32 m_capacity = 1;

        /// <summary>
        /// Initialises a new unnamed instance of the <see cref="FixedQueue{T}"/> class.
        /// </summary>
        public FixedQueue() { }

        /// <summary>
        /// Initialises a new instance of the <see cref="FixedQueue{T}"/> class.
        /// </summary>
        /// <param name="name">
        /// A <see cref="String"/> instance representing the new instance's name.
        /// </param>
        public FixedQueue(String name)
            : base(name) { }

        /// <summary>
        /// Initialises a new instance of the <see cref="FixedQueue{T}"/> class.
        /// </summary>
        /// <param name="name">
        /// A <see cref="String"/> instance representing the new instance's name.
        /// </param>
        /// <param name="capacity">
        /// An <see cref="Int32"/> representing the capacity of the underlying
        /// <see cref="DALLETRA.Common.FixedQueue{T}"/>.
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="capacity"/> must be between zero and the maximum
        /// value of a <see cref="UInt16"/>.
        /// </exception>
        public FixedQueue(String name, Int32 capacity)
            : base (name)
        {
            // The queue is created first using the current default of 1, then resized, so an
            // out-of-range capacity throws here and leaves the earlier values in place.
            DALLETRA.Common.FixedQueue<T> queue = GetQueue();

            lock(queue)
            {
                queue.Capacity = capacity;
                m_capacity = capacity;
            }
        }

        /// <summary>
        /// Gets the internal queue otherwise initialises it before returning it.
        /// </summary>
        /// <returns>
        /// The non-null internal queue.
        /// </returns>
        /// <remarks>
        /// <para>
        /// The method is thread safe.
        /// </para>
        /// </remarks>
        private DALLETRA.Common.FixedQueue<T> GetQueue()
        {
            if (m_queue == null)
            {
                lock (SyncLock)
                {
                    if (m_queue == null)
                    {
                        // Start with a default capacity
                        m_queue = new DALLETRA.Common.FixedQueue<T>();

                        // Try to set it to the given capacity (most likely 
                        // the default value from the public property
                        try
                        {
                            // Capacity reads m_capacity and does not call back into GetQueue, so
                            // this assignment does not recurse.
                            m_queue.Capacity = Capacity;
                        }
                        catch (ArgumentOutOfRangeException)
                        {
                            // If it fails (since internal capacity has been
                            // assigned before this point) just assign it to 
                            // whatever the internal value is
                            m_capacity = m_queue.Capacity;
                        }
                    }
                }
            }

            return m_queue;
        }

        /// <summary>
        /// <para>
        /// Adds plugs to the <see cref="Transform"/>.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="AddDefaultPlugs"/>.
        /// </para>
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<Int32>("Capacity", SetCapacity);
        }

        /// <summary>
        /// Gets or sets the capacity of the underlying <see cref="DALLETRA.Common.FixedQueue{T}"/>.
        /// </summary>
        /// <remarks>
        /// <para>if <see cref="Capacity"/> is less than the current
        /// amount of items contained by the underlying
        /// <see cref="DALLETRA.Common.FixedQueue{T}"/>, the oldest items are removed
        /// until it only contains the number of items which this
        /// property equates to.</para>
        /// </remarks>
        [DefaultValue(1)]
        [LocalizedDescription(typeof(TextResources), "LD_FixedQueue_Capacity")]
        public Int32 Capacity
        {
            get
            {
                return m_capacity;
            }
            set
            {
                DALLETRA.Common.FixedQueue<T> queue = GetQueue();

                lock(queue)
                {
                    // The queue is assigned first so that a rejected value throws before
                    // m_capacity changes.
                    queue.Capacity = value;
                    m_capacity = value;
                }
            }
        }

        /// <summary>
        /// Assigns the <paramref name="capacity"/> value
        /// to the capacity of the underlying
        /// <see cref="DALLETRA.Common.FixedQueue{T}"/>.
        /// </summary>
        /// <param name="capacity">
        /// <para type="description">
        /// An <see cref="Int32"/> representing the capacity.
        /// </para>
        /// </param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="capacity"/> must be between zero and the maximum
        /// value of a <see cref="UInt16"/>.
        /// </exception>
        protected virtual void SetCapacity(Int32 capacity)
        {
            Boolean empty;
            Boolean isEmpty;
            var queue = GetQueue();

            lock(queue)
            {
                // Emptiness is read before and after resizing under one lock; shrinking can
                // discard the oldest items, and lowering the capacity to zero empties a filled
                // queue.
                empty = IsEmpty;
                queue.Capacity = capacity;
                m_capacity = capacity;
                isEmpty = IsEmpty;
            }

            // Only raise empty event if queue is not already empty (to avoid
            // flooding) while now being empty
            if (!empty && isEmpty)
            {
                // Empty fires only on the transition from holding items to holding none, and only
                // after the lock is released.
                TriggerSocket(EmptySocket);
            }
        }

        /// <summary>
        /// Peeks at the next instance in the underlying structure of the
        /// <see cref="FixedQueue{T}"/> if there is one.
        /// </summary>
        /// <param name="empty">
        /// <para type="description">
        /// When this method returns, contains True if the underlying structure
        /// of <see cref="FixedQueue{T}"/> is empty at the time this method returned;
        /// otherwise False.
        /// </para>
        /// </param>
        /// <returns>
        /// The instance stored if the structure was not empty; otherwise the
        /// default value.
        /// </returns>
        /// <remarks>This method is thread safe.</remarks>
        protected override T PeekAtStore(out Boolean empty)
        {
            var queue = GetQueue();

            lock (queue)
            {
                empty = IsEmpty;
                return (!empty) ? queue.Peek() : default(T);
            }
        }

        /// <summary>
        /// Adds a given instance to the underlying structure of the
        /// <see cref="FixedQueue{T}"/>.
        /// </summary>
        /// <param name="data">
        /// <para type="description">
        /// The instance to add to the underlying structure of the
        /// <see cref="FixedQueue{T}"/>.
        /// </para>
        /// </param>
        /// <remarks>
        /// <para>Upon this call the oldest instance will be removed if the underlying
        /// structure had reached the value of <see cref="Capacity"/>.</para>
        /// <para>This method is thread safe.</para>
        /// </remarks>
        protected override void AddToStore(T data)
        {
            var queue = GetQueue();

            lock (queue)
            {
                // When the queue is full, enqueueing removes the oldest item instead of growing;
                // with a capacity of 2, adding a, b and c leaves b and c.
                queue.Enqueue(data);
            }
        }

        /// <summary>
        /// Retrieves the next instance from the underlying structure of the
        /// <see cref="FixedQueue{T}"/> if there are any available.
        /// </summary>
        /// <param name="wasEmpty">
        /// <para type="description">
        /// When this method returns, contains True if the underlying structure
        /// of <see cref="FixedQueue{T}"/> was initially empty; otherwise False.
        /// </para>
        /// </param>
        /// <param name="isEmpty">
        /// <para type="description">
        /// When this method returns, contains True if the underlying structure
        /// of <see cref="FixedQueue{T}"/> is empty; otherwise False.
        /// </para>
        /// </param>
        /// <returns>
        /// An instance previously stored otherwise the default value.
        /// </returns>
        /// <remarks>This method is thread safe.</remarks>
        protected override T RemoveFromStore(out Boolean wasEmpty, out Boolean isEmpty)
        {
            var queue = GetQueue();
            T data;

            lock (queue)
            {
                wasEmpty = IsEmpty;
                data = (!wasEmpty) ? queue.Dequeue() : default(T);
                isEmpty = IsEmpty;
                return data;
            }
        }

        /// <summary>
        /// Gets a <see cref="Boolean"/> indicating whether the underlying
        /// structure of the <see cref="FixedQueue{T}"/> is empty.
        /// </summary>
        /// <returns>
        /// True if the underlying structure of <see cref="FixedQueue{T}"/> is
        /// empty; otherwise False.
        /// </returns>
        /// <remarks>This property is thread safe.</remarks>
        protected override Boolean IsEmpty
        {
            get
            {
                var queue = GetQueue();

                lock (queue)
                {
                    return !queue.Any();
                }
            }
        }

        /// <summary>
        /// <para>
        /// Reset is used to reset a <see cref="Transform"/>'s internal state on
        /// demand, at which point the <see cref="Transform"/> should be returned
        /// to the state it was in when newly created, but not initialised.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="M:Reset"/>.
        /// </para>
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            var queue = GetQueue();

            lock(queue)
            {
                queue.Clear();
            }
        }
    }
}
