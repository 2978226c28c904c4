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
        public SelectTreeViewItemOnRightClickBehavior()
        { }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.MouseRightButtonDown += AssociatedObject_MouseRightButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.MouseRightButtonDown -= AssociatedObject_MouseRightButtonDown;
        }

        private void AssociatedObject_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Found on each right-click, as the nearest TreeViewItem around the element under the
            // mouse; when there is none the event is left unhandled.
            UIElement source = e.OriginalSource as UIElement ?? this.AssociatedObject;
            TreeViewItem item = source.SelfOrFirstAncestor<TreeViewItem>();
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
