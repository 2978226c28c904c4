/*
 * Registers InputEventBlocked as a bubbling routed event, with add and remove helpers in the
 * attached-event pattern so listeners can subscribe on any UIElement.
 */
using System.Windows;

namespace DALLETRA.MvvmCore.BlendBehaviors
{
    static class Events
    {
        public static readonly RoutedEvent InputEventBlockedEvent =
            EventManager.RegisterRoutedEvent("InputEventBlocked", RoutingStrategy.Bubble, typeof(InputEventBlockedEventHandler), typeof(Events));

        /// <summary>
        /// The cast requires d to be a UIElement; any other DependencyObject throws
        /// InvalidCastException.
        /// </summary>
        public static void AddInputEventBlockedHandler(DependencyObject d, InputEventBlockedEventHandler h)
        {
            ((UIElement)d).AddHandler(InputEventBlockedEvent, h);
        }

        public static void RemoveInputEventBlockedHandler(DependencyObject d, InputEventBlockedEventHandler h)
        {
            ((UIElement)d).RemoveHandler(InputEventBlockedEvent, h);
        }
    }
}
