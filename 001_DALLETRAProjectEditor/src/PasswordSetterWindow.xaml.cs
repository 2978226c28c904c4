/*
 * Window built from its XAML markup that adds one bindable boolean property, PromptForOldPassword.
 */
using System.Windows;

namespace DALLETRA.ProjectEditor
{
  public partial class PasswordSetterWindow : Window
  {
    /// <summary>
    /// Registered without metadata, so the default is false.
    /// </summary>
    public readonly static DependencyProperty PromptForOldPasswordProperty =
      DependencyProperty.Register("PromptForOldPassword", typeof (bool), typeof (PasswordSetterWindow));

    public PasswordSetterWindow()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Keep this wrapper free of logic, because XAML bindings call GetValue and SetValue directly.
    /// </summary>
    public bool PromptForOldPassword
    {
      get { return (bool)GetValue(PromptForOldPasswordProperty); }
      set { SetValue(PromptForOldPasswordProperty, value); }
    }
  }
}
