/*
 * Lets the user edit the Regex dependency property in a modal RegexBuilderWindow owned by the
 * application's main window.
 */
namespace DALLETRA.ProjectEditor.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Text.RegularExpressions;

    public class RegexDialogEditorOpener : DialogEditorOpener
    {
        public RegexDialogEditorOpener()
        {
        }

        public Regex Regex
        {
            get
            {
                return (Regex)this.GetValue(RegexProperty);
            }
            set
            {
                this.SetValue(RegexProperty, value);
            }
        }

        protected override void ShowDialog()
        {
            var builderWindow = new RegexBuilderWindow { Owner = Application.Current.MainWindow };
            // The builder starts from the current value, which is null until one is set, because
            // the property is registered without a default.
            builderWindow.Builder.SetRegex(this.Regex);

            bool? result = builderWindow.ShowDialog();
            // ShowDialog returns null or false when the window is cancelled or closed, so only a
            // confirmed dialog replaces Regex.
            if (result == true)
            {
                this.Regex = builderWindow.Builder.Create();
            }
        }

        public static readonly DependencyProperty RegexProperty =
            DependencyProperty.Register("Regex", typeof(Regex), typeof(RegexDialogEditorOpener));
    }
}
