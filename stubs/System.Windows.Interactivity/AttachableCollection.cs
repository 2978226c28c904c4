// Stand-in for System.Windows.Interactivity (Blend SDK), written from DALLETRA's callers:
// collections whose items are attached to the collection's object when added (or when the
// collection itself is attached) and detached when removed.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace System.Windows.Interactivity
{
    public abstract class AttachableCollection<T> : FreezableCollection<T>, IAttachedObject
        where T : DependencyObject, IAttachedObject
    {
        private readonly List<T> m_attachedItems = new List<T>();
        private DependencyObject m_associatedObject;

        internal AttachableCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += OnCollectionChanged;
        }

        protected DependencyObject AssociatedObject
        {
            get { return m_associatedObject; }
        }

        DependencyObject IAttachedObject.AssociatedObject
        {
            get { return m_associatedObject; }
        }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == m_associatedObject)
                return;
            if (m_associatedObject != null)
                throw new InvalidOperationException("The collection is already attached to another object.");
            m_associatedObject = dependencyObject;
            if (dependencyObject != null)
            {
                foreach (T item in this)
                    AttachItem(item);
            }
        }

        public void Detach()
        {
            foreach (T item in m_attachedItems.ToArray())
                item.Detach();
            m_attachedItems.Clear();
            m_associatedObject = null;
        }

        private void AttachItem(T item)
        {
            // A duplicate item is skipped here, whereas the Blend SDK collection throws when the
            // same instance is added twice.
            if (item == null || m_attachedItems.Contains(item))
                return;
            m_attachedItems.Add(item);
            if (m_associatedObject != null)
                item.Attach(m_associatedObject);
        }

        private void DetachItem(T item)
        {
            if (item == null || !m_attachedItems.Remove(item))
                return;
            item.Detach();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                foreach (T item in m_attachedItems.ToArray())
                {
                    if (!Contains(item))
                        DetachItem(item);
                }
                foreach (T item in this)
                    AttachItem(item);
                return;
            }
            if (e.OldItems != null)
            {
                foreach (T item in e.OldItems)
                    DetachItem(item);
            }
            if (e.NewItems != null)
            {
                foreach (T item in e.NewItems)
                    AttachItem(item);
            }
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerCollection();
        }
    }

    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }
}
