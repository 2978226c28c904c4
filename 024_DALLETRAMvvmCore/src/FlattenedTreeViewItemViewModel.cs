using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DALLETRA.MvvmCore
{
    /// <summary>
    /// A tree node that can be shown as a flat list: VisibleDescendants lists, depth first, every
    /// descendant whose ancestors up to this node are all expanded. VisibleDescendantsChanged is
    /// raised on a node and all its ancestors when such a list may have changed.
    /// </summary>
    public class FlattenedTreeViewItemViewModel : LazyLoadingTreeViewItemViewModel<FlattenedTreeViewItemViewModel>
    {
        public FlattenedTreeViewItemViewModel()
        {
        }

        public FlattenedTreeViewItemViewModel(FlattenedTreeViewItemViewModel parent, bool lazyLoadChildren)
            : base(parent, lazyLoadChildren)
        {
        }

        public event EventHandler VisibleDescendantsChanged;

        public IEnumerable<FlattenedTreeViewItemViewModel> VisibleDescendants
        {
            get
            {
                if (IsExpanded)
                {
                    foreach (var child in Children)
                    {
                        yield return child;
                        foreach (var descendant in child.VisibleDescendants)
                        {
                            yield return descendant;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expanding loads lazy children first, so the change is reported once they are in place.
        /// </summary>
        public override bool IsExpanded
        {
            get
            {
                return base.IsExpanded;
            }
            set
            {
                bool wasExpanded = base.IsExpanded;
                base.IsExpanded = value;
                if (wasExpanded != base.IsExpanded)
                {
                    OnVisibleDescendantsChanged();
                }
            }
        }

        /// <summary>
        /// Children of a collapsed node are not visible, so their changes are not reported.
        /// </summary>
        protected override void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnChildrenChanged(sender, e);
            if (IsExpanded)
            {
                OnVisibleDescendantsChanged();
            }
        }

        protected virtual void OnVisibleDescendantsChanged()
        {
            var handler = VisibleDescendantsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            var parent = Parent as FlattenedTreeViewItemViewModel;
            if (parent != null)
            {
                parent.OnVisibleDescendantsChanged();
            }
        }
    }
}
