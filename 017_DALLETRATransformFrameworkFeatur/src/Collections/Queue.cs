using System;
using System.Linq;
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
    /// </summary>
    /// <typeparam name="T">
    /// <para type="description">
    /// The type of the instance to add through the <see cref="Store{T}.AddPlug"/>
    /// and output through the SingleOutput <see cref="Socket{T}"/>
    /// and Out <see cref="Socket{T}"/>.</para>
    /// </typeparam>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_Queue",
        DescriptionKey = "Description_Queue")]
    [GenericParameter("T", typeof(TextResources), "GPD_Queue_T")]
    public class Queue<T> : Store<T>
    {
        /// <summary>
        /// The queue object to store the data in.
        /// </summary>
        [NonSerialized]
        private volatile System.Collections.Generic.Queue<T> m_queue;

        /// <summary>
        /// Initialises a new unnamed instance of the <see cref="Queue{T}"/> class.
        /// </summary>
        public Queue() { }

        /// <summary>
        /// Initialises a new instance of the <see cref="Queue{T}"/> class.
        /// </summary>
        /// <param name="name">
        /// A <see cref="String"/> instance representing the new instance's name.
        /// </param>
        public Queue(String name) : base(name) { }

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
        private System.Collections.Generic.Queue<T> GetQueue()
        {
            // Double-checked creation with a volatile field means only one queue is ever created,
            // and is never replaced until the object is reloaded, since the field is not
            // serialized.
            if (m_queue == null)
            {
                lock (SyncLock)
                {
                    if (m_queue == null)
                    {
                        m_queue = new System.Collections.Generic.Queue<T>();
                    }
                }
            }

            return m_queue;
        }
        /// <summary>
        /// <para>
        /// Gets the default user name for the AddPlug which is
        /// used by adding an instance to the Store.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="M:AddDefaultPlugUserName"/>.
        /// </para>
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> instance representing the the plug's default user name.
        /// </returns>
        protected override string AddPlugDefaultUserName
        {
            get { return "Enqueue"; }
        }

        /// <summary>
        /// <para>
        /// Gets the default user name for the RemovePlug which is
        /// used to remove an instance from the underlying structure.
        /// </para>
        /// <para>
        /// An asynchronous event in <see cref="Transform"/> will raise <see cref="M:RemovePlugDefaultUserName"/>.
        /// </para>
        /// </summary>
        /// <returns>
        /// A <see cref="String"/> instance representing the the plug's default user name.
        /// </returns>
        protected override string RemovePlugDefaultUserName
        {
            get { return "Dequeue"; }
        }

        /// <summary>
        /// Peeks at the next instance in the underlying structure of the
        /// <see cref="Queue{T}"/> if there is one.
        /// </summary>
        /// <param name="empty">
        /// <para type="description">
        /// When this method returns, contains True if the underlying structure
        /// of <see cref="Queue{T}"/> is empty at the time this method returned;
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
            System.Collections.Generic.Queue<T> queue = GetQueue();

            // The queue itself is the lock for its contents, separate from SyncLock, so queue
            // operations do not contend with the rest of the feature.
            lock(queue)
            {
                // IsEmpty takes the same lock again; this works because Monitor locks are
                // re-entrant on the same thread.
                empty = IsEmpty;
                // Peeking an empty queue would throw, so the default of T is returned and the
                // caller must rely on empty to tell it from a stored default.
                return (!empty) ? queue.Peek() : default(T);
            }
        }

        /// <summary>
        /// Adds a given instance to the underlying structure of the
        /// <see cref="Queue{T}"/>.
        /// </summary>
        /// <param name="data">
        /// <para type="description">
        /// The instance to add to the underlying structure of the
        /// <see cref="Queue{T}"/>.
        /// </para>
        /// </param>
        /// <remarks>This method is thread safe.</remarks>
        protected override void AddToStore(T data)
        {
            System.Collections.Generic.Queue<T> queue = GetQueue();

            lock(queue)
            {
                queue.Enqueue(data);
            }
        }

        /// <summary>
        /// Retrieves the next instance from the underlying structure of the
        /// <see cref="Queue{T}"/> if there are any available.
        /// </summary>
        /// <param name="wasEmpty">
        /// <para type="description">
        /// When this method returns, contains True if the underlying structure
        /// of <see cref="Queue{T}"/> was initially empty; otherwise False.
        /// </para>
        /// </param>
        /// <param name="isEmpty">
        /// <para type="description">
        /// When this method returns, contains True if the underlying structure
        /// of <see cref="Queue{T}"/> is empty; otherwise False.
        /// </para>
        /// </param>
        /// <returns>
        /// An instance previously stored otherwise the default value.
        /// </returns>
        /// <remarks>This method is thread safe.</remarks>
        protected override T RemoveFromStore(out Boolean wasEmpty, out Boolean isEmpty)
        {
            System.Collections.Generic.Queue<T> queue = GetQueue();

            T data;
            lock(queue)
            {
                // Emptiness before and after are read in the same lock so the caller can detect
                // the transition to empty exactly once.
                wasEmpty = IsEmpty;
                data = (!wasEmpty) ? queue.Dequeue() : default(T);
                isEmpty = IsEmpty;
                return data;
            }
        }

        /// <summary>
        /// Gets a <see cref="Boolean"/> indicating whether the underlying
        /// structure of the <see cref="Queue{T}"/> is empty.
        /// </summary>
        /// <returns>
        /// True if the underlying structure of <see cref="Queue{T}"/> is
        /// empty; otherwise False.
        /// </returns>
        /// <remarks>This property is thread safe.</remarks>
        protected override Boolean IsEmpty
        {
            get
            {
                var queue = GetQueue();

                lock(queue)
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
                // Clearing keeps the same queue instance so other threads holding it as a lock
                // remain consistent.
                queue.Clear();
            }
        }
    }
}
