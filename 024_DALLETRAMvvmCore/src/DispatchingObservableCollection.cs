using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Threading;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// <para>A collection that implements INotifyCollectionChanged, INotifyPropertyChanged,
    /// and IEnumerable, but assumes we're always in a context where registered event
    /// handlers want the event raised from the associated Dispatcher thread.  This requires 
    /// the Presentation libraries, although it doesn't need the rest of the GUI to be active 
    /// since the Dispatcher doesn't need a loaded window.</para>
    /// 
    /// <para>The normal ObservableCollection doesn't 
    /// raise the CollectionChanged event using the thread that handlers subscribed from,
    /// so in thread-oblivious code, it's possible to get inconsistent windows, label, grids,
    /// etc, which are showing an obsolete version of a list. Using this collection plugs that
    /// hole.</para>
    /// </summary>
    [System.Serializable]
    public class DispatchingObservableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Initializes a new instance of the DispatchingObservableCollection class.
        /// </summary>
        public DispatchingObservableCollection()
            : base()
        { }

        /// <summary>
        /// Initializes a new instance of the DispatchingObservableCollection class 
        /// with items copied from the source list.
        /// </summary>
        /// <param name="list">The list from which the new collection will be initialized.</param>
        public DispatchingObservableCollection(List<T> list)
            : base(list)
        { }

        /// <summary>
        /// Initializes a new instance of the DispatchingObservableCollection class 
        /// with items copied from the source list.
        /// </summary>
        /// <param name="collection">The collection from which the new collection will be initialized.</param>
        public DispatchingObservableCollection(IEnumerable<T> collection)
            : base(collection)
        { }

        /// <summary>
        /// Raised when the collection changes; see <see cref="OnCollectionChanged"/>.
        /// </summary>
        [field: NonSerialized]
        public override event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Raises a <see cref="CollectionChanged"/> event for each listener.
        /// If a target is a DispatcherObject whose Dispatcher is not the current thread's, the
        /// handler is invoked through that Dispatcher with DataBind priority; otherwise the
        /// handler is invoked directly.
        /// </summary>
        /// <param name="e">See .Net documentation for NotifyCollectionChangedEventArgs.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Copied to a local so a handler unsubscribing on another thread cannot null the field
            // between the check and the loop.
            var eh = this.CollectionChanged;
            if (null != eh)
            {
                // Each listener is handled separately, because listeners may belong to different
                // dispatchers and must each be raised on their own thread.
                foreach (NotifyCollectionChangedEventHandler del in eh.GetInvocationList())
                {
                    // Handlers whose target is not a DispatcherObject, including static handlers
                    // whose Target is null, have no dispatcher and are called directly on the
                    // raising thread.
                    DispatcherObject dispatcherObject = del.Target as DispatcherObject;
                    Dispatcher dispatcher = (null != dispatcherObject) ? dispatcherObject.Dispatcher : null;
                    // The lambda captures this iteration's del and e, so a queued call still
                    // reaches the right handler with the original arguments.
                    Action action = () => del(this, e);
                    // Direct and cross-thread calls both run synchronously, so a listener sees the
                    // event before further changes are made.
                    if (null != dispatcher && !dispatcher.CheckAccess())
                    {
                        var pri = DispatcherPriority.DataBind;
                        // Invoke waits, so the raising thread continues only after the
                        // listener has handled the change.
                        dispatcher.Invoke(pri, action);
                    }
                    else
                        action();
                }
            }
        }
    }
}
