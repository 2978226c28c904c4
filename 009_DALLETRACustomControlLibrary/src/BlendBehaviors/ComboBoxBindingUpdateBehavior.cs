/*
 * Makes a ComboBox's Text binding write to its source when Enter is pressed, when the control
 * loses focus and when its drop-down closes, instead of waiting on the binding's own trigger. All
 * three handlers call one routine. That routine updates the binding if Text is bound, then selects
 * all text in the template's editable text box so the next keystroke replaces it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using DALLETRA.WpfCommon;

namespace DALLETRA.CustomControlLibrary.BlendBehaviors
{
    /// <summary>
    /// Behavior for updating the binding on a source property on a combo box
    ///  Reason is default behavior will only do so on a select or enter key which
    ///  does not catch all scenario
    /// </summary>
    public sealed class ComboBoxBindingUpdateBehavior : Behavior<ComboBox>
    {
        #region Overrides

        /// <summary>
        /// The same three method groups are removed in OnDetaching, which undoes each subscription
        /// made here.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
            AssociatedObject.DropDownClosed += AssociatedObject_DropDownClosed;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
            AssociatedObject.DropDownClosed -= AssociatedObject_DropDownClosed;
        }

        private void AssociatedObject_DropDownClosed(object sender, System.EventArgs e)
        {
            UpdateBindingSource();
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                UpdateBindingSource();
            }
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            UpdateBindingSource();
        }

        private void UpdateBindingSource()
        {
            // Only a binding set directly on ComboBox.Text is updated. When Text is not bound,
            // GetBindingExpression returns null and the update is skipped, but the selection step
            // below still runs.
            var textboxBinding = BindingOperations.GetBindingExpression(AssociatedObject, ComboBox.TextProperty);
            if (textboxBinding != null)
            {
                textboxBinding.UpdateSource();
            }

            // select all the input text
            TextBox editableTextBox = GetTemplatePart<TextBox>("PART_EditableTextBox");
            // The part is looked up again on every call. If no descendant has that name, nothing
            // is selected.
            if(editableTextBox != null)
            {
                editableTextBox.SelectAll();
            }
        }

        /// <summary>
        /// Returns the first element of type T, among those the Descendants extension yields for
        /// the ComboBox, whose Name equals partName. Returns null when none does.
        /// </summary>
        private T GetTemplatePart<T>(string partName) where T : FrameworkElement
        {
            return (from t in AssociatedObject.Descendants<T>().Cast<T>()
                    where t.Name == partName
                    select t).FirstOrDefault();
        }
        #endregion
    }
}
