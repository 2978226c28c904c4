/*
 * When Escape is pressed, the TextBox's text is reset to its bound source value and fully
 * selected, discarding edits not yet pushed to the source.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    public class RestoreBoundTextWhenEscPressedBehavior : TextBoxKeyDownBehavior
    {
        public RestoreBoundTextWhenEscPressedBehavior()
        { }

        protected override void ProcessKey(Key key)
        {
            if (key == Key.Escape)
            {
                // Update the textbox with the last valid value contained in the viewmodel.
                var bindingExp = BindingOperations.GetBindingExpression(this.AssociatedObject, TextBox.TextProperty);
                // Null when Text has no binding, so Escape then does nothing.
                if (bindingExp != null)
                {
                    // Copies the source value back over the typed text.
                    bindingExp.UpdateTarget();
                    base.AssociatedObject.SelectAll();
                }
            }
        }
    }
}
