using System.Security;
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.ProjectEditor.AttachedBehaviors
{
  /// <summary>
  /// Offers a password box's SecurePassword for binding (OneWayToSource): PasswordBox.SecurePassword
  /// is no dependency property and raises no change notification of its own.
  /// </summary>
  public static class PasswordBehaviors
  {
    public static readonly DependencyProperty SecurePasswordProperty =
      DependencyProperty.RegisterAttached("SecurePassword", typeof(SecureString), typeof(PasswordBehaviors));

    static PasswordBehaviors()
    {
      // Every change of any password box is copied into its attached value, from where a binding
      // hands it on.
      EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent,
        new RoutedEventHandler(PasswordBox_PasswordChanged));
    }

    public static SecureString GetSecurePassword(PasswordBox passwordBox)
    {
      return (SecureString)passwordBox.GetValue(SecurePasswordProperty);
    }

    public static void SetSecurePassword(PasswordBox passwordBox, SecureString value)
    {
      passwordBox.SetValue(SecurePasswordProperty, value);
    }

    static void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
    {
      var passwordBox = (PasswordBox)sender;
      SetSecurePassword(passwordBox, passwordBox.SecurePassword);
    }
  }
}
