/*
 * Makes a text box select all its text whenever it gains focus, and this also works when focus
 * comes from a mouse click. A click would otherwise place the caret and undo the selection. A
 * press on an unfocused box sets m_selectAll, and GotFocus selects everything and sets m_gotFocus.
 * The following mouse-up selects everything again and clears m_selectAll. LostFocus resets
 * m_gotFocus, so the next click into the box repeats the cycle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    public class SelectAllTextOnFocusBehavior : Behavior<TextBoxBase>
    {
        public SelectAllTextOnFocusBehavior()
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
            AssociatedObject.GotFocus += AssociatedObject_GotFocus;
            // This is registered with handledEventsToo set to true so it still runs when the text
            // box has already handled the mouse-up.
            AssociatedObject.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(AssociatedObject_MouseUp), true);
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
            AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
            // Removing with a new delegate works because delegates are equal when their target and
            // method match.
            AssociatedObject.RemoveHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(AssociatedObject_MouseUp));
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
        }

        protected void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click inside a box that already has focus leaves the flag false, so normal caret
            // placement and drag selection still work there.
            if (!m_gotFocus)
            {
                m_selectAll = true;
            }
        }

        protected void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            AssociatedObject.SelectAll();
            m_gotFocus = true;
        }

        protected void AssociatedObject_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_selectAll)
            {
                AssociatedObject.SelectAll();
                m_selectAll = false;
            }
        }

        protected void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            m_gotFocus = false;
        }

        private bool m_gotFocus;
        private bool m_selectAll;
    }
}
