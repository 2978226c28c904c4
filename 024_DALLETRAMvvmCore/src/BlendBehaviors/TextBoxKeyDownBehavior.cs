/*
 * Base class for TextBox behaviors that react to key presses. While attached, it hooks KeyDown and
 * passes the key of each press to ProcessKey, which each subclass implements. Only the key is
 * passed, so a subclass cannot mark the event handled.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    public abstract class TextBoxKeyDownBehavior : Behavior<TextBox>
    {
        protected TextBoxKeyDownBehavior()
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            ProcessKey(e.Key);
        }

        /// <summary>
        /// Called once for each KeyDown the TextBox raises while the behavior is attached.
        /// </summary>
        protected abstract void ProcessKey(Key key);
    }
}
