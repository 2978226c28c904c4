/*
 * Tree item for one IFilter<T> inside a filter-group tree. Its display Name is the filter's
 * ToString, and every name update is passed up to the parent group. The constructor validates the
 * filter, subscribes to PropertyChanged when the filter supports it, and computes the first name.
 * OnDiscarding undoes that subscription. MoveToGroup re-parents the node by editing both groups'
 * Children collections. All nodes share one static context-menu proxy.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DALLETRA.Common;
using DALLETRA.Filters;
using DALLETRA.Lookup;
using DALLETRA.MvvmCore;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.Resources;
using DALLETRA.ViewModel.Reference;
using System.Windows;
using DALLETRA.ViewModel.Services.Contracts;
using System.ComponentModel;

namespace DALLETRA.ViewModel
{
    public class FilterNodeViewModel<T> : TreeViewItemViewModel<FilterNodeViewModel<T>>
    {
        #region CTOR

        /// <summary>
        /// A static constructor runs once per closed generic type, so each T gets its own proxy,
        /// which every node of that T shares. Entries are menu item keys, kept in this order with
        /// separators between them.
        /// </summary>
        static FilterNodeViewModel()
        {
            s_contextMenuSource = new ContextMenuProxy();
            ICollection<MenuItemProxy> itemCollection = s_contextMenuSource.Collection;
            itemCollection.Add(new MenuItemEntry("AdvanceNodeMenuItem"));
            itemCollection.Add(new MenuItemEntry("DeferNodeMenuItem"));
            itemCollection.Add(new MenuItemEntry("PromoteNodeMenuItem"));
            itemCollection.Add(new MenuItemEntry("DemoteNodeMenuItem"));
            itemCollection.Add(new MenuItemSeparator());
            itemCollection.Add(new MenuItemEntry("TestFilterNodeMenuItem"));
            itemCollection.Add(new MenuItemSeparator());
            itemCollection.Add(new MenuItemEntry("AddToCacheMenuItem"));
            itemCollection.Add(new MenuItemSeparator());
            itemCollection.Add(new MenuItemEntry("DeleteMenuItem"));
        }

        /// <summary>
        /// Passes a null parent and leaves Filter, Name and SelectCommand unset.
        /// </summary>
        public FilterNodeViewModel()
            : base(null)
        {

        }

        internal FilterNodeViewModel(IFilter<T> filter, FilterGroupNodeViewModel<T> parent)
            : base(parent)
        {
            ArgumentValidator.CheckForNullReference(filter, "filter");
            Filter = filter;

            // Only filters that raise PropertyChanged are hooked up; the handler is virtual and
            // empty here, so subclasses decide what to do.
            INotifyPropertyChanged npc = filter as INotifyPropertyChanged;
            if (npc != null)
                npc.PropertyChanged += Filter_PropertyChanged;
                

            UpdateName();
            // The command exists so a view can select this node; it only sets IsSelected to true.
            SelectCommand = new RelayCommand(delegate { IsSelected = true; });
        }

        #endregion

        #region Properties

        public ICommand SelectCommand
        {
            get;
            private set;
        }

        public ContextMenuProxy ContextMenuSource
        {
            get
            {
                return s_contextMenuSource;
            }
        }

        public IFilter<T> Filter
        {
            get;
            private set;
        }

        public void UpdateName()
        {
            // The name is recomputed from the filter, and then the parent group is asked to
            // recompute its own name.
            Name = Filter.ToString();
            FilterGroupNodeViewModel<T> parent = Parent as FilterGroupNodeViewModel<T>;
            if (parent != null)
                parent.UpdateName();
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            private set
            {
                SetProperty(ref m_name, value, () => Name);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Does nothing by default; override to react to filter property changes.
        /// </summary>
        protected virtual void Filter_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {   
        }

        public void MoveToGroup(FilterGroupNodeViewModel<T> parent)
        {
            // The old parent is read before Parent is cleared. The node is removed from the old
            // Children before it is added to the new one.
            FilterGroupNodeViewModel<T> currentParent = Parent as FilterGroupNodeViewModel<T>;
            if (currentParent != null)
            {
                currentParent.Children.Remove(this);
                Parent = null;
            }
            // Passing null only detaches the node, leaving Parent null.
            if (parent != null)
            {
                parent.Children.Add(this);
                Parent = parent;
            }
        }

        protected override void OnDiscarding()
        {
            base.OnDiscarding();

            // Mirrors the constructor's conditional subscription.
            INotifyPropertyChanged npc = Filter as INotifyPropertyChanged;
            if (npc != null)
                npc.PropertyChanged -= Filter_PropertyChanged;
        }

        #endregion

        #region Fields

        private static readonly ContextMenuProxy s_contextMenuSource;

        private string m_name;

        #endregion
    }
}
