/*
 * Lets an editor field open the calculation builder as a modal dialog owned by the main window,
 * and writes the edited Operand back into the Value dependency property only when the dialog
 * returns true.
 */
using DALLETRA.MathExpressions;
using DALLETRA.Serialization;
using DALLETRA.ViewModel;
using System.Windows;

namespace DALLETRA.ProjectEditor.Controls
{
    public sealed class CalculationDialogEditorOpener : DialogEditorOpener
    {
        #region Attribute
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(Operand), typeof(CalculationDialogEditorOpener));

        #endregion
        public CalculationDialogEditorOpener()
        {
        }

        public Operand Value
        {
            get { return (Operand)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        protected override void ShowDialog()
        {
            var dialog = new CalculationBuilderWindow() { Owner = Application.Current.MainWindow };
            var vm = dialog.DataContext as CalculationBuilderWindowViewModel;
            var operand = Value;

            if (operand != null)
            {
                // Value goes through SerializationUtil.Clone before it reaches the view model;
                // with a null Value the view model's Calculation stays as the dialog set it.
                vm.Calculation = SerializationUtil.Clone(operand);
            }

            // ShowDialog returns a nullable bool, so false or null both leave Value unchanged.
            var okResult = dialog.ShowDialog();
            if (okResult == true)
            {
                this.Value = vm.Calculation;
            }
        }

    }
}
