/*
 * View models for the nodes of a bound tree. The abstract base holds the expanded and selected
 * state, the parent link and the child index and count. The generic node keeps its children in a
 * collection, shows them through a collection view and sets HasChildren whenever that view
 * changes. Setting a node expanded also expands its ancestors, and discarding a node discards its
 * children. The lazy node starts with a shared dummy child so that it can be expanded. On the
 * first expansion it swaps the dummy for whatever LoadChildren adds.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Data;

namespace DALLETRA.MvvmCore
{
    public abstract class TreeViewItemViewModel : ViewModelBase, IEnumerable
    {
        public abstract bool IsExpanded { get; set; }
        public abstract bool IsSelected { get; set; }
        public abstract int GetChildIndex(TreeViewItemViewModel child);
        public abstract int ChildCount { get; }

        protected TreeViewItemViewModel()
            : this(null)
        {
        }

        protected TreeViewItemViewModel(TreeViewItemViewModel parent)
        {
            // Parent is null for a root node.
            Parent = parent;
        }

        public TreeViewItemViewModel Parent { get; protected set; }

        public abstract IEnumerator GetEnumerator();
    }

    public class TreeViewItemViewModel<T> : TreeViewItemViewModel where T : TreeViewItemViewModel
    {
        protected TreeViewItemViewModel()
            : this(null)
        {
        }

        protected TreeViewItemViewModel(TreeViewItemViewModel parent)
            : base(parent)
        {
            // These calls are virtual calls made from a constructor, so an override runs before
            // the subclass's own constructor body and must not depend on state that body sets.
            m_children = CreateCollection();
            ChildrenView = CreateCollectionView(m_children);
            // HasChildren is updated only from the view's change notifications, so it stays false
            // until the first change.
            ChildrenView.CollectionChanged += OnChildrenChanged;
        }

        protected virtual void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any counts the raw collection, which includes items the view filters out and the
            // lazy dummy. The dummy therefore makes HasChildren true.
            HasChildren = Children.Any();
        }

        protected virtual ICollection<T> CreateCollection()
        {
            return new SynchronisedObservableCollection<T>();
        }

        protected virtual ICollectionView CreateCollectionView(ICollection<T> collection)
        {
            // GetDefaultView returns the view shared by every binding to this collection, so
            // sorting or filtering it affects all of them.
            return CollectionViewSource.GetDefaultView(collection);
        }

        public void RefreshChildrenView()
        {
            // Refresh applies the view's current sort and filter again.
            ChildrenView.Refresh();
        }
        
        public ICollection<T> Children
        {
            get { return m_children; }
        }

        public ICollectionView ChildrenView { get; private set; }

        public override bool IsExpanded
        {
            get
            {
                return m_isExpanded;
            }
            set
            {
                if (value != m_isExpanded)
                {
                    m_isExpanded = value;
                    OnPropertyChanged(() => IsExpanded);
                }
                // Expand all the way up to the root.
                if (m_isExpanded && Parent != null)
                {
                    // The parent's override runs here, so a lazy ancestor loads its children too.
                    Parent.IsExpanded = true;
                }
            }
        }

        public override bool IsSelected
        {
            get { return m_isSelected; }
            set
            {
                SetProperty(ref m_isSelected, value, () => IsSelected);
            }
        }

        public override int GetChildIndex(TreeViewItemViewModel child)
        {
            var notFound = -1;
            var index = 0;
            // The result is a position in Children, not in the sorted or filtered ChildrenView.
            // For example, the third child gives 2, and a node that is not a child gives -1.
            foreach (var c in Children.OfType<TreeViewItemViewModel>())
            {
                if (c == child)
                {
                    notFound = index;
                    break;
                }
                ++index;
            }
            return notFound;
        }

        public bool HasChildren
        {
            get { return m_hasChildren; }
            private set
            {
                SetProperty(ref m_hasChildren, value, () => HasChildren);
            }
        }

        public override int ChildCount
        {
            // Only the children the view shows are counted, so filtered-out children are left out.
            get { return ChildrenView.OfType<TreeViewItemViewModel>().Count(); }
        }

        public override IEnumerator GetEnumerator()
        {
            // Enumerating the node follows the view's sort and filter.
            return ChildrenView.GetEnumerator();
        }

        protected override void OnDiscarding()
        {
            // The base teardown runs first, then each child is discarded and the collection is
            // emptied.
            base.OnDiscarding();
            ClearChildren();
        }

        protected void ClearChildren()
        {
            DiscardChildren();
            // Clearing raises a change on the view, which sets HasChildren back to false.
            Children.Clear();               
        }

        protected virtual void DiscardChildren()
        {
            foreach (var c in Children)
            {
                c.Discard();
            }
        }
        
        private readonly ICollection<T> m_children;
        private bool m_isExpanded;
        private bool m_isSelected;
        private bool m_hasChildren;
    }

    public class LazyLoadingTreeViewItemViewModel<T> : TreeViewItemViewModel<T> where T : TreeViewItemViewModel, new()
    {
        protected LazyLoadingTreeViewItemViewModel()
            : this(null)
        {
        }

        protected LazyLoadingTreeViewItemViewModel(TreeViewItemViewModel parent)
            : this(parent, false)
        {
        }

        protected LazyLoadingTreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
            : base(parent)
        {
            AddDummyChildIfNecessary(lazyLoadChildren);
        }

        private void AddDummyChildIfNecessary(bool lazyLoadChildren)
        {
            if (lazyLoadChildren)
            {
                // One dummy instance is shared by every node of the same type T.
                Children.Add(s_dummyChild);
            }
        }

        private bool HasDummyChild
        {
            // The dummy being the only child means that the node's children have not been loaded
            // yet.
            get { return Children.Count == 1 && Children.Contains(s_dummyChild); }
        }

        public override bool IsExpanded
        {
            get
            {
                return base.IsExpanded;
            }
            set
            {
                // The base setter runs first, so ancestors are expanded before any loading
                // happens.
                base.IsExpanded = value;
                // Only the first expansion loads, because the dummy is gone afterwards. If
                // LoadChildren adds nothing, the node ends up with no children and HasChildren
                // becomes false.
                if (value && HasDummyChild)
                {
                    Children.Remove(s_dummyChild);
                    LoadChildren();
                }
            }
        }

        /// <summary>
        /// By default this does nothing; subclasses fill Children here.
        /// </summary>
        protected virtual void LoadChildren()
        {
        }

        protected override void DiscardChildren()
        {
            // The shared dummy is skipped, so it is never discarded.
            foreach (var c in Children.Where(c => !ReferenceEquals(c, s_dummyChild)))
            {
                c.Discard();
            }
        }

        /// <summary>
        /// With lazyLoadChildren set, the node goes back to its unloaded state, and the next
        /// expansion calls LoadChildren again.
        /// </summary>
        protected void ClearChildren(bool lazyLoadChildren)
        {
            ClearChildren();
            AddDummyChildIfNecessary(lazyLoadChildren);
        }

        /// <summary>
        /// The dummy is created once for each type T, which is why T needs a parameterless
        /// constructor.
        /// </summary>
        private static readonly T s_dummyChild = new T();
    }
}
