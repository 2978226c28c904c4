/*
 * A list that is guarded by a lock object and raises change notifications. Each public mutator
 * takes the lock, changes the inner List<T> through the protected virtual InsertItem, RemoveItem,
 * SetItem or ClearItems hooks, then leaves the lock before raising CollectionChanged (and
 * PropertyChanged for Count when the size can change), so handlers run outside the lock. Reads
 * also take the lock, and enumeration walks an array snapshot instead of the live list.
 * CollectionChanged handlers whose target is a DispatcherObject are invoked on that object's
 * dispatcher when called from another thread. The non-generic IList members check the item type
 * before casting to T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace DALLETRA.MvvmCore
{
    [Serializable]
    public class SynchronisedObservableCollection<T>
        : IList<T>, IList, INotifyPropertyChanged, INotifyCollectionChanged
    {
        /// <summary>
        /// Returned by InternalIndexOf when nothing matches, in the same way as
        /// List&lt;T&gt;.IndexOf; Remove and RemoveRange compare against it.
        /// </summary>
        protected static readonly int ItemNotFoundIndex = -1;

        /// <summary>
        /// Every read and write locks this object. A caller can pass one in so that several
        /// collections share a lock, and it is exposed through SyncRoot.
        /// </summary>
        private object m_syncRoot;
        /// <summary>
        /// A list passed to the constructor is stored as this reference. Changes made to it
        /// directly get no lock and raise no events.
        /// </summary>
        private List<T> m_list;

        public SynchronisedObservableCollection()
            : this(null, null)
        {
        }

        public SynchronisedObservableCollection(object syncRoot)
            : this(syncRoot, null)
        {
        }

        /// <summary>
        /// A null syncRoot gets a private lock object, and a null list gets an empty list.
        /// </summary>
        public SynchronisedObservableCollection(object syncRoot, List<T> list)
        {
            m_syncRoot = syncRoot ?? new object();
            m_list = list ?? new List<T>();
        }

        #region IList<T> Interface

        public void Add(T item)
        {
            InternalAdd(item);
        }

        public void AddRange(IEnumerable<T> list)
        {
            // Null or empty input returns at once, so no events are raised.
            if (list == null
                || list.Count() == 0)
            {
                return;
            }

            int insertIndex;

            lock (m_syncRoot)
            {
                // Appends in order at the end. For example, with 3 items already present, two new
                // items go to indexes 3 and 4.
                insertIndex = m_list.Count;
                foreach (T itemToInsert in list)
                {
                    InsertItem(insertIndex++, itemToInsert);
                }
            }

            // A single Reset notice stands for the whole batch, so listeners must re-read the
            // collection instead of expecting per-item Add events.
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            // One Reset notice covers all the new items.
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Returns the index used so that IList.Add can report it.
        /// </summary>
        private int InternalAdd(T item)
        {
            int insertIndex;

            lock (m_syncRoot)
            {
                insertIndex = m_list.Count;
                InsertItem(insertIndex, item);
            }

            // Events are raised after the lock is released, so handlers that touch this collection
            // do not run while it is held.
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, item, insertIndex));

            return insertIndex;
        }

        public void Clear()
        {
            lock (m_syncRoot)
            {
                ClearItems();
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Subclass hook that runs while the caller holds the lock. Clear raises the events
        /// afterwards.
        /// </summary>
        protected virtual void ClearItems()
        {
            m_list.Clear();
        }

        public bool Contains(T item)
        {
            bool contains;

            lock (m_syncRoot)
            {
                contains = m_list.Contains(item);
            }

            return contains;
        }

        public void CopyTo(T[] array, int index)
        {
            lock (m_syncRoot)
            {
                m_list.CopyTo(array, index);
            }
        }

        public int Count
        {
            get
            {
                int count;

                lock (m_syncRoot)
                {
                    count = m_list.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// Iterator bodies run lazily, so the lock is taken on the first MoveNext and not when
        /// GetEnumerator is called. Later changes do not affect an enumeration already in progress.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            // Get a thread-safe clone of the list for iteration.
            T[] myArray;
            lock (this.m_syncRoot)
            {
                myArray = this.ToArray();
            }

            foreach (T item in myArray)
            {
                yield return item;
            }
        }

        public int IndexOf(T item)
        {
            int index;

            lock (m_syncRoot)
            {
                index = InternalIndexOf(item);
            }

            return index;
        }

        public void Insert(int index, T item)
        {
            lock (m_syncRoot)
            {
                if (index < 0 || index > m_list.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                InsertItem(index, item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, item, index));
        }

        protected virtual void InsertItem(int index, T item)
        {
            m_list.Insert(index, item);
        }

        /// <summary>
        /// The caller must already hold the lock. Uses Object.Equals, so null items match null, and
        /// it returns the first match only.
        /// </summary>
        private int InternalIndexOf(T item)
        {
            for (int x = m_list.Count, i = 0; i < x; i++)
            {
                if (Object.Equals(m_list[i], item))
                {
                    return i;
                }
            }
            return ItemNotFoundIndex;
        }

        /// <summary>
        /// Returning inside the lock releases it. A missing item gives false and raises no events.
        /// </summary>
        public bool Remove(T item)
        {
            int itemIndex;

            lock (m_syncRoot)
            {
                itemIndex = InternalIndexOf(item);
                if (itemIndex == ItemNotFoundIndex)
                {
                    return false;
                }

                RemoveItem(itemIndex);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, item, itemIndex));

            return true;
        }

        public void RemoveRange(IEnumerable<T> list)
        {
            if (list == null
                || list.Count() == 0)
            {
                return;
            }

            int itemIndex;
            // Holds the stored instances rather than the arguments, because Equals can match an
            // item that is equal but not the same object.
            List<T> removedItems = new List<T>();

            lock (m_syncRoot)
            {
                // Each entry in the input removes one matching item, so an entry repeated twice
                // removes two equal items if both are present.
                foreach (T itemToRemove in list)
                {
                    itemIndex = InternalIndexOf(itemToRemove);
                    if (itemIndex != ItemNotFoundIndex)
                    {
                        removedItems.Add(m_list[itemIndex]);
                        RemoveItem(itemIndex);
                    }
                }
            }

            // These events are raised even if no item was found. The Remove notice carries the
            // items but no index.
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, removedItems));
        }

        public void RemoveAt(int index)
        {
            T item;

            lock (m_syncRoot)
            {
                if (index < 0 || index >= m_list.Count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                // Reads through the indexer, which takes the same lock again. Monitor locks allow
                // the same thread to re-enter.
                item = this[index];
                RemoveItem(index);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnCollectionChanged(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, item, index));
        }

        protected virtual void RemoveItem(int index)
        {
            m_list.RemoveAt(index);
        }

        protected virtual void SetItem(int index, T item)
        {
            m_list[index] = item;
        }

        #endregion IList<T> Interface

        #region IList Interface

        /// <summary>
        /// Copies one element at a time with SetValue, starting at index. For example, index 2 with
        /// 3 items fills array slots 2, 3 and 4.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            lock (m_syncRoot)
            {
                for (int i = 0; i < m_list.Count; i++)
                {
                    array.SetValue(m_list[i], index + i);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        int IList.Add(object value)
        {
            VerifyItemType(value);
            return InternalAdd((T)value);
        }

        bool IList.Contains(object value)
        {
            VerifyItemType(value);
            return Contains((T)value);
        }

        int IList.IndexOf(object value)
        {
            VerifyItemType(value);
            return IndexOf((T)value);
        }

        void IList.Insert(int index, object value)
        {
            VerifyItemType(value);
            Insert(index, (T)value);
        }

        void IList.Remove(object value)
        {
            VerifyItemType(value);
            Remove((T)value);
        }

        /// <summary>
        /// Null is allowed only when T is not a value type (Nullable&lt;T&gt; counts as a value
        /// type here). Any non-null value must be a T.
        /// </summary>
        private static void VerifyItemType(object item)
        {
            if (item == null)
            {
                if (typeof(T).IsValueType)
                {
                    throw new ArgumentException("Null items cannot be added to a collection of value-types");
                }
            }
            else if (!(item is T))
            {
                throw new ArgumentException(string.Format("Collection items must be of type {0}", typeof(T).Name));
            }
        }

        #endregion IList Interface

        #region Generic Interface Members

        /// <summary>
        /// The getter has no range check of its own; an invalid index makes the inner list throw.
        /// </summary>
        public T this[int index]
        {
            get
            {
                T item;
                lock (m_syncRoot)
                {
                    item = m_list[index];
                }
                return item;
            }
            set
            {
                T oldItem;

                lock (m_syncRoot)
                {
                    if (index < 0 || index >= m_list.Count)
                    {
                        throw new ArgumentOutOfRangeException("index");
                    }

                    oldItem = m_list[index];
                    SetItem(index, value);
                }

                // Raises Replace with the new and old items and no index. Count does not change,
                // so no PropertyChanged is raised.
                OnCollectionChanged(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Replace, value, oldItem));
            }
        }

        public object SyncRoot
        {
            get { return m_syncRoot; }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Reports true because every member locks m_syncRoot.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return true; }
        }

        object ICollection.SyncRoot
        {
            get { return this.m_syncRoot; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                VerifyItemType(value);
                this[index] = (T)value;
            }
        }

        #endregion Generic Interface Members

        #region INotifyPropertyChanged Interface

        /// <summary>
        /// Subscribers are not serialized with the collection.
        /// </summary>
        [field: NonSerialized]
        public virtual event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion INotifyPropertyChanged Interface

        #region INotifyCollectionChanged Interface

        [field: NonSerialized]
        public virtual event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Calls each subscriber on its own. A handler whose target has no dispatcher, or whose
        /// dispatcher belongs to the current thread, runs directly. Otherwise Dispatcher.Invoke
        /// runs it at DataBind priority and blocks until it finishes.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var eh = CollectionChanged;
            if (eh != null)
            {
                foreach (NotifyCollectionChangedEventHandler del in eh.GetInvocationList())
                {
                    var dispObj = del.Target as System.Windows.Threading.DispatcherObject;
                    var disp = dispObj == null ? null : dispObj.Dispatcher;
                    Action myAction = (() => del(this, e));
                    if (disp == null ||                 // not a dispatcher - call directly 
                        disp.CheckAccess())             // executing thread is the same as the dispatcher - call directly 
                        myAction();
                    else                                // execute in the dispatcher thread 
                        disp.Invoke(System.Windows.Threading.DispatcherPriority.DataBind, myAction);
                }
            }
        }

        #endregion INotifyCollectionChanged Interface
    }
}
