using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace DALLETRA.WpfCommon
{
    /// <summary>
    /// Walks the visual tree up from or down below an element.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// Gets the nearest ancestor of type <typeparamref name="T"/>, or null when there is none.
        /// Elements outside the visual tree (such as content elements) are walked through their
        /// logical parent.
        /// </summary>
        public static T FirstAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject current = GetParent(element);
            while (current != null)
            {
                T match = current as T;
                if (match != null)
                    return match;
                current = GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Gets the element itself when it is a <typeparamref name="T"/>, otherwise its nearest
        /// ancestor of that type, otherwise null.
        /// </summary>
        public static T SelfOrFirstAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            return (element as T) ?? element.FirstAncestor<T>();
        }

        /// <summary>
        /// Gets the visual descendants of type <typeparamref name="T"/>, depth first, parents before
        /// their children.
        /// </summary>
        public static IEnumerable<T> Descendants<T>(this DependencyObject element) where T : DependencyObject
        {
            if (!(element is Visual || element is Visual3D))
                yield break;
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                T match = child as T;
                if (match != null)
                    yield return match;
                foreach (T descendant in child.Descendants<T>())
                    yield return descendant;
            }
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
                return null;
            if (element is Visual || element is Visual3D)
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return LogicalTreeHelper.GetParent(element);
        }
    }
}
