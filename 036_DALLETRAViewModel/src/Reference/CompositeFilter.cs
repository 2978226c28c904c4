/*
 * A serializable name and filter pair whose Changed event is raised whenever the name or the
 * filter actually changes, after NameAndType and DataType have been recomputed. The handler field
 * is excluded from serialization, so subscribers are not saved with the data. Subscribing and
 * unsubscribing use a lock-free compare-and-swap loop.
 */
namespace DALLETRA.ViewModel.Reference
{
    using System;
    using System.Linq;
    using DALLETRA.Extensions;
    using DALLETRA.Filters;
    using DALLETRA.Resources;

    /// <summary>Implements an ordered pair consisting of a name and a filter.</summary>
    [Serializable]
    public sealed class CompositeFilter
    {
        /// <summary>
        /// Excluded from serialization, so a deserialized instance starts with no subscribers.
        /// </summary>
        [NonSerialized]
        private EventHandler m_changed;
        private string m_name;
        /// <summary>
        /// Stored as object; Update derives DataType from the filter's IFilter&lt;&gt; interface.
        /// </summary>
        private object m_filter;

        /// <summary>Initializes a new instance of the CompositeFilter class.</summary>
        public CompositeFilter()
        {
        }

        /// <summary>Occurs after changes occur to the Name or Filter properties.</summary>
        public event EventHandler Changed
        {
            add
            {
                // The new delegate is built from a snapshot, and CompareExchange stores it only if
                // the field still holds that snapshot; otherwise the loop retries, so a concurrent
                // subscription is never lost.
                EventHandler currentHandler = m_changed;
                EventHandler oldHandler;
                do
                {
                    oldHandler = currentHandler;
                    EventHandler newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref m_changed, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
            remove
            {
                EventHandler currentHandler = m_changed;
                EventHandler oldHandler;
                do
                {
                    oldHandler = currentHandler;
                    // Removing a handler that is not subscribed leaves the list unchanged, so the
                    // loop ends after one pass.
                    EventHandler newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    currentHandler = System.Threading.Interlocked.CompareExchange(ref m_changed, newHandler, oldHandler);
                }
                while (currentHandler != oldHandler);
            }
        }

        /// <summary>Gets or sets the Name property.</summary>
        public string Name
        {
            get { return m_name; }
            set
            {
                // "  Sales  " is stored as "Sales"; null or whitespace-only input trims to empty
                // and is ignored, keeping the old name. Setting the same trimmed name raises no
                // event.
                value = (value ?? string.Empty).Trim();
                if (value.Length > 0 && m_name != value)
                {
                    m_name = value;
                    Update();
                }
            }
        }

        /// <summary>Gets or sets the Filter property.</summary>
        public object Filter
        {
            get { return m_filter; }
            set
            {
                // A different instance replaces the filter and raises Changed, even if it is equal
                // in content to the current one.
                if (m_filter != value)
                {
                    m_filter = value;
                    Update();
                }
            }
        }

        /// <summary>Gets the FilterDescription property.</summary>
        public string FilterDescription
        {
            get
            {
                object f = Filter;
                return (f == null) ? string.Empty : f.ToString();
            }
        }

        /// <summary>Gets the NameAndType property.</summary>
        public string NameAndType { get; private set; }

        /// <summary>Gets the DataType property.</summary>
        public Type DataType { get; private set; }

        private void Update()
        {
            object f = Filter;
            Type filterType = (f == null) ? null : f.GetType();
            // The first generic argument of an IFilter<> interface the filter implements; e.g.
            // IFilter<int> gives int. It stays null when there is no filter or no such interface.
            Type dataType = (filterType == null) ? null : filterType.GetInterfaceGenericArguments(typeof(IFilter<>)).FirstOrDefault();
            string dataTypeDescription = (dataType == null) ? TextResources.FilterBuilder_DataTypeNotSet : dataType.GetUserFriendlyName(false, true);
            // Doubled braces produce literal braces: name "Sales" gives "Sales { ... }" with the
            // data type's friendly name or the not-set text inside. A null name leaves the part
            // before the brace empty.
            NameAndType = string.Format("{0} {{ {1} }}", Name, dataTypeDescription);
            DataType = dataType;

            OnChanged();
        }

        private void OnChanged()
        {
            // The delegate is copied to a local so it cannot become null between the null check
            // and the call.
            EventHandler changed = m_changed;
            if (changed != null)
                changed(this, EventArgs.Empty);
        }
    }
}
