/*
 * Selects the enclosing ListViewItem when the mouse is pressed on the attached ListBoxItem,
 * handling the tunnelling preview event so this runs before the item's own mouse handlers.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DALLETRA.WpfCommon;

namespace DALLETRA.ProjectEditor.BlendBehaviors {
	/// <summary>
	///  A behavior that selects the first ListViewItem that contains the associated item.
	/// </summary>
    public class SelectContainingListBoxItemBehavior : Behavior<ListBoxItem> {
        protected override void OnAttached() {
            base.OnAttached();
            this.AssociatedObject.PreviewMouseDown += this.AssociatedObject_MouseDown;
        }

        protected override void OnDetaching() {
            base.OnDetaching();
            this.AssociatedObject.PreviewMouseDown -= this.AssociatedObject_MouseDown;
        }

        private void AssociatedObject_MouseDown(object sender, MouseButtonEventArgs e) {
            var lbi = AssociatedObject.FirstAncestor<ListViewItem>();
            var lb = lbi.FirstAncestor<ListView>();
            // Maps the container back to its bound data item, since SelectedItem expects the item
            // rather than its container.
            var user = lb.ItemContainerGenerator.ItemFromContainer(lbi);
            var mods = Keyboard.Modifiers;

            // With Ctrl or Shift held, only the container is marked selected, so other items can
            // stay selected; otherwise SelectedItem replaces the whole selection.
            if((mods & ModifierKeys.Control) > 0 || (mods & ModifierKeys.Shift) > 0) {
                lbi.IsSelected = true;
            } else {
                lb.SelectedItem = user;
            }
        }
    }
}
