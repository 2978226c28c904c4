/*
 * When the element it is attached to gets focus, makes the enclosing list item the selected item
 * of its ListView. The GotFocus handler is added in OnAttached and removed in OnDetaching.
 */
namespace DALLETRA.ProjectEditor.BlendBehaviors
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interactivity;
    using DALLETRA.WpfCommon;

    public class SelectContainingListBoxItemOnFocusedChildBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.GotFocus += this.AssociatedObject_GotFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.AssociatedObject.GotFocus -= this.AssociatedObject_GotFocus;
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            // Walks up from the focused element to its item container, then to the owning
            // ListView, and maps the container back to its data item for selection.
            ListViewItem container = this.AssociatedObject.FirstAncestor<ListViewItem>();
            ListView listView = container.FirstAncestor<ListView>();
            object item = listView.ItemContainerGenerator.ItemFromContainer(container);
            listView.SelectedItem = item;
        }
    }
}
