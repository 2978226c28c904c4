/*
 * Lets a Label act as the clickable caption of a CheckBox that sits elsewhere in the layout. While
 * the behavior is attached, each left mouse press on the label steps the CheckBox set in the
 * CheckBox property to its next state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Input;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    public class DetachedCheckBoxLabelBehavior : Behavior<Label>
    {
        public DetachedCheckBoxLabelBehavior()
        {
        }

        public CheckBox CheckBox
        {
            get { return (CheckBox)GetValue(CheckBoxProperty); }
            set { SetValue(CheckBoxProperty, value); }
        }

        public static readonly DependencyProperty CheckBoxProperty = DependencyProperty.Register("CheckBox", typeof(CheckBox), typeof(DetachedCheckBoxLabelBehavior));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.MouseLeftButtonDown -= AssociatedObject_MouseLeftButtonDown;
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ProcessLeftButtonDownAction();

        }
        /// <summary>
        /// This is virtual so a subclass can replace the click action; nothing happens while
        /// CheckBox is unset.
        /// </summary>
        protected virtual void ProcessLeftButtonDownAction()
        {
            var CHECKED_STATE = true;
            var cb = CheckBox;
            if (cb != null)
            {
                // A three-state box cycles true to null, null to false and false to true. A
                // two-state box becomes true unless it was true, so false or null gives true and
                // true gives false.
                cb.IsChecked = (cb.IsThreeState) ? cb.IsChecked.HasValue ? cb.IsChecked == CHECKED_STATE ? null : (bool?)CHECKED_STATE : false : cb.IsChecked != CHECKED_STATE;
           }
        }
    }
}
