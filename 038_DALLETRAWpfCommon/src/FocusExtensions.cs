using System;
using System.Windows;
using System.Windows.Threading;

namespace DALLETRA.WpfCommon
{
    /// <summary>
    /// Gives the focus to an element as soon as it can take it.
    /// </summary>
    public static class FocusExtensions
    {
        /// <summary>
        /// Focuses the element once it is loaded and visible. An element that is not yet visible
        /// is focused when it becomes so; the focus is set after pending layout and input work.
        /// </summary>
        public static void FocusWhenAble(this UIElement element)
        {
            if (element.IsVisible)
            {
                element.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() => element.Focus()));
                return;
            }

            DependencyPropertyChangedEventHandler handler = null;
            handler = (sender, e) =>
            {
                if ((bool)e.NewValue)
                {
                    element.IsVisibleChanged -= handler;
                    element.FocusWhenAble();
                }
            };
            element.IsVisibleChanged += handler;
        }
    }
}
