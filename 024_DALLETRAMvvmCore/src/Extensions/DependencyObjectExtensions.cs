using System.Windows;

namespace DALLETRA.MvvmCore.Extensions
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// The window that holds the element, or null when it is in none.
        /// </summary>
        public static Window GetWindow(this DependencyObject d)
        {
            return Window.GetWindow(d);
        }
    }
}
