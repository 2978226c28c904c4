using System.Windows;

namespace DALLETRA.ProjectEditor.AttachedBehaviors
{
  /// <summary>
  /// Hands a dialog view model's DialogResult on to its window: Window.DialogResult is no
  /// dependency property, so it cannot be bound directly.
  /// </summary>
  public static class DialogBehaviors
  {
    /// <summary>
    /// Setting true or false closes a window shown with ShowDialog with that result; null does
    /// nothing.
    /// </summary>
    public static readonly DependencyProperty DialogResultProperty =
      DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogBehaviors),
      new PropertyMetadata(OnDialogResultChanged));

    public static bool? GetDialogResult(Window window)
    {
      return (bool?)window.GetValue(DialogResultProperty);
    }

    public static void SetDialogResult(Window window, bool? value)
    {
      window.SetValue(DialogResultProperty, value);
    }

    static void OnDialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      var window = d as Window;
      var result = (bool?)args.NewValue;
      if (window != null && result.HasValue)
        window.DialogResult = result;
    }
  }
}
