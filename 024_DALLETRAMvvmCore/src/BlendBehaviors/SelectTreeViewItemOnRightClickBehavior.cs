using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DALLETRA.WpfCommon;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    // This behavior automatically selects the tree view item under the mouse when the user 
    // right-clicks on it.  Without this behavior, the user must first left-click the item and
    // then right-click on the item to show that item's context menu. With this behavior,
    // the user can simply right-click on an unselected item to show its context menu.
    public class SelectTreeViewItemOnRightClickBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Found again on each right-click, so the selected item is the nearest TreeViewItem
        /// around the element under the mouse.
        /// </summary>
        private TreeViewItem m_target;

        public SelectTreeViewItemOnRightClickBehavior()
        { }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseRightButtonDown += AssociatedObject_MouseRightButtonDown;
            // Refreshed by the handler from the clicked element on each right-click; when no
            // TreeViewItem is found the handler does nothing and leaves the event unhandled.
            this.m_target = base.AssociatedObject.SelfOrFirstAncestor<TreeViewItem>();
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.MouseRightButtonDown -= AssociatedObject_MouseRightButtonDown;
            // Cleared so a detached behavior keeps no reference to the tree item.
            this.m_target = null;
        }

        private void AssociatedObject_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            UIElement source = e.OriginalSource as UIElement ?? this.AssociatedObject;
            this.m_target = source.SelfOrFirstAncestor<TreeViewItem>();
            TreeViewItem item = this.m_target;
            if (item != null)
            {
                item.IsSelected = true;
                // The context menu will automatically appear because it is bound to
                // the right mouse click.  (We don't want to put the context menu in 
                // this behavior since not all TreeViewItems will have the same context menu.)
                e.Handled = true;
            }
        }
    }
}
