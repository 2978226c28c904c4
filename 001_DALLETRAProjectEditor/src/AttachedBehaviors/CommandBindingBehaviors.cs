using System.Windows;
using System.Windows.Input;

namespace DALLETRA.ProjectEditor.AttachedBehaviors
{
  /// <summary>
  /// Adds a view model's command bindings to an element: UIElement.CommandBindings cannot be
  /// bound, so the routed commands (cut, copy, paste, delete, rename...) the view model handles
  /// would otherwise find no handler.
  /// </summary>
  public static class CommandBindingBehaviors
  {
    public static readonly DependencyProperty CommandBindingsProperty =
      DependencyProperty.RegisterAttached("CommandBindings", typeof(CommandBindingCollection), typeof(CommandBindingBehaviors),
      new PropertyMetadata(OnCommandBindingsChanged));

    public static CommandBindingCollection GetCommandBindings(UIElement element)
    {
      return (CommandBindingCollection)element.GetValue(CommandBindingsProperty);
    }

    public static void SetCommandBindings(UIElement element, CommandBindingCollection value)
    {
      element.SetValue(CommandBindingsProperty, value);
    }

    /// <summary>
    /// The bindings of the previous collection are taken off again, so a new data context brings
    /// only its own.
    /// </summary>
    static void OnCommandBindingsChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      var element = d as UIElement;
      if (element == null)
        return;
      var oldBindings = args.OldValue as CommandBindingCollection;
      if (oldBindings != null)
      {
        foreach (CommandBinding binding in oldBindings)
          element.CommandBindings.Remove(binding);
      }
      var newBindings = args.NewValue as CommandBindingCollection;
      if (newBindings != null)
        element.CommandBindings.AddRange(newBindings);
    }
  }
}
