using System;
using System.Windows;
using System.Windows.Input;

namespace DALLETRA.ProjectEditor.AttachedBehaviors
{
  /// <summary>
  /// Makes an element a drag source: once the mouse moves past the system drag distance with the
  /// left button down, DragData is dragged, first passed through DragDataWrapper when one is set.
  /// The payload is keyed by its own type, which is the key the drop handlers look it up by.
  /// </summary>
  public static class DragSourceBehaviors
  {
    /// <summary>
    /// Setting a non-null value hooks the mouse handlers and setting null unhooks them, so a
    /// binding that turns null switches dragging off for the element.
    /// </summary>
    public static readonly DependencyProperty DragDataProperty =
      DependencyProperty.RegisterAttached("DragData", typeof(object), typeof(DragSourceBehaviors),
      new PropertyMetadata(OnDragDataChanged));

    /// <summary>
    /// Applied to the DragData value at drag time, not when it is set. A wrapper that returns null
    /// cancels the drag.
    /// </summary>
    public static readonly DependencyProperty DragDataWrapperProperty =
      DependencyProperty.RegisterAttached("DragDataWrapper", typeof(Func<object, object>), typeof(DragSourceBehaviors));

    /// <summary>
    /// Private to this class and set per element: it holds where the left button went down, and
    /// null means no drag is pending.
    /// </summary>
    static readonly DependencyProperty DragStartProperty =
      DependencyProperty.RegisterAttached("DragStart", typeof(Point?), typeof(DragSourceBehaviors));

    public static object GetDragData(UIElement element)
    {
      return element.GetValue(DragDataProperty);
    }

    public static void SetDragData(UIElement element, object value)
    {
      element.SetValue(DragDataProperty, value);
    }

    public static Func<object, object> GetDragDataWrapper(UIElement element)
    {
      return (Func<object, object>)element.GetValue(DragDataWrapperProperty);
    }

    public static void SetDragDataWrapper(UIElement element, Func<object, object> value)
    {
      element.SetValue(DragDataWrapperProperty, value);
    }

    static void OnDragDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
    {
      var element = d as UIElement;
      if (element == null)
        return;
      // Unhooking first means a change from one non-null value to another leaves exactly one
      // handler of each kind. Removing a handler that was never added does nothing.
      element.PreviewMouseLeftButtonDown -= Element_PreviewMouseLeftButtonDown;
      element.PreviewMouseMove -= Element_PreviewMouseMove;
      if (args.NewValue != null)
      {
        element.PreviewMouseLeftButtonDown += Element_PreviewMouseLeftButtonDown;
        element.PreviewMouseMove += Element_PreviewMouseMove;
      }
    }

    static void Element_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      var element = (UIElement)sender;
      element.SetValue(DragStartProperty, e.GetPosition(element));
    }

    static void Element_PreviewMouseMove(object sender, MouseEventArgs e)
    {
      var element = (UIElement)sender;
      var start = (Point?)element.GetValue(DragStartProperty);
      if (start == null)
        return;
      // The button came up before the drag distance was reached. The start point is cleared so a
      // later move cannot start a drag from an old press.
      if (e.LeftButton != MouseButtonState.Pressed)
      {
        element.ClearValue(DragStartProperty);
        return;
      }
      Vector moved = e.GetPosition(element) - start.Value;
      // A drag starts once either axis reaches its system distance. With the default distance of 4
      // and a move of (5, 0), the drag starts.
      if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
          Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
        return;

      // Cleared before DoDragDrop, which does not return until the drop ends, so moves during or
      // after it cannot start a second drag.
      element.ClearValue(DragStartProperty);
      object data = GetDragData(element);
      Func<object, object> wrapper = GetDragDataWrapper(element);
      if (wrapper != null)
        data = wrapper(data);
      // The format key is the runtime type of the final payload, which is the wrapper's result
      // when a wrapper is set and not the DragData type.
      if (data != null)
        DragDrop.DoDragDrop(element, new DataObject(data.GetType(), data), DragDropEffects.Copy | DragDropEffects.Move);
    }
  }
}
