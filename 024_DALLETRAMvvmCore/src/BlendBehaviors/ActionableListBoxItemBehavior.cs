/*
 * Shows a button over a ListBoxItem while that item is selected and takes it away again when the
 * item is unselected. The button is a Button resource found under ContentResourceKey, and it is
 * placed in an adorner on the item's adorner layer. The adorner is built in the Selected handler,
 * or straight away in OnAttached if the item is already selected. The Unselected handler removes
 * it. m_adorner holds the one adorner that is currently shown, or null when none is.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interactivity;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    public class ActionableListBoxItemBehavior : Behavior<ListBoxItem>
    {
        public ActionableListBoxItemBehavior()
        {
        }

        public Object ContentResourceKey
        {
            get { return GetValue(ContentResourceKeyProperty); }
            set { SetValue(ContentResourceKeyProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Unselected += AssociatedObject_Unselected;
            AssociatedObject.Selected += AssociatedObject_Selected;
            // Selected has already fired for an item that was selected before the behavior
            // attached, so the button is added here directly.
            if (AssociatedObject.IsSelected)
            {
                AddAdorner();
            }
        }

        void AssociatedObject_Selected(object sender, RoutedEventArgs e)
        {
            AddAdorner();
        }

        private void AddAdorner()
        {
            // FindResource searches from the item up through its ancestors to the application
            // resources, and the cast requires the resource to be a Button.
            var cb = (Button)AssociatedObject.FindResource(ContentResourceKey);
            if (cb != null)
            {
                var layer = AdornerLayer.GetAdornerLayer(AssociatedObject);
                // The adorner is kept in m_adorner so that AssociatedObject_Unselected can remove
                // it later.
                m_adorner = new ActionableListBoxItemAdorner(AssociatedObject, layer, cb);
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Unselected -= AssociatedObject_Unselected;
            AssociatedObject.Selected -= AssociatedObject_Selected;
        }

        void AssociatedObject_Unselected(object sender, RoutedEventArgs e)
        {
            // m_adorner is null when the item was never selected or when no button was found, so
            // unselecting then does nothing.
            if (m_adorner != null)
            {
                m_adorner.Remove();
                m_adorner = null;
            }
        }

        public static readonly DependencyProperty ContentResourceKeyProperty = DependencyProperty.Register("ContentResourceKey", typeof(Object), typeof(ActionableListBoxItemBehavior));

        private ActionableListBoxItemAdorner m_adorner;
    }
}
