using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using DALLETRA.MvvmCore;

namespace DALLETRA.ProjectEditor.AttachedBehaviors
{
  /// <summary>
  /// Hands on the input gestures of a menu's item view models: each item shows its gesture text,
  /// and the window that holds the menu gets a key binding running the item's command.
  /// </summary>
  public static class InputGestureBehaviors
  {
    public static readonly DependencyProperty ApplyInputGesturesProperty =
      DependencyProperty.RegisterAttached("ApplyInputGestures", typeof(bool), typeof(InputGestureBehaviors),
      new PropertyMetadata(OnApplyInputGesturesChanged));

    public static bool GetApplyInputGestures(Menu menu)
    {
      return (bool)menu.GetValue(ApplyInputGesturesProperty);
    }

    public static void SetApplyInputGestures(Menu menu, bool value)
    {
      menu.SetValue(ApplyInputGesturesProperty, value);
    }

    /// <summary>
    /// Deferred until the menu has loaded, when its items are built and its window is known; a
    /// one-shot handler, so the bindings are added once.
    /// </summary>
    static void OnApplyInputGesturesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var menu = d as Menu;
      if (menu == null || !(bool)e.NewValue)
        return;
      RoutedEventHandler handler = null;
      handler = (s, args) =>
        {
          menu.Loaded -= handler;
          ApplyInputGestures(menu, Window.GetWindow(menu));
        };
      menu.Loaded += handler;
    }

    /// <summary>
    /// Walks the items and their submenus; an item whose view model names no key is left as it is.
    /// </summary>
    static void ApplyInputGestures(ItemsControl parent, Window window)
    {
      foreach (object item in parent.Items)
      {
        var menuItem = item as MenuItem;
        if (menuItem == null)
          continue;
        var viewModel = menuItem.DataContext as MenuItemViewModelBase;
        if (viewModel != null && viewModel.InputGestureKey != Key.None)
        {
          var gesture = new KeyGesture(viewModel.InputGestureKey, viewModel.InputGestureModifierKeys);
          menuItem.InputGestureText = gesture.GetDisplayStringForCulture(CultureInfo.CurrentCulture);
          window.InputBindings.Add(new KeyBinding(viewModel.Command, gesture));
        }
        ApplyInputGestures(menuItem, window);
      }
    }
  }
}
