/*
 * Lets XAML set or bind a ScrollViewer's horizontal and vertical scroll position through two
 * attached double properties. The static constructor registers both properties with a default of 0
 * and a change callback. Each callback casts the target to ScrollViewer and scrolls it to the new
 * value. Updates flow one way only: nothing here writes the viewer's actual offset back, so user
 * scrolling leaves the attached values unchanged.
 */
using System.Windows;
using System.Windows.Controls;

namespace DALLETRA.MvvmCore.AttachedBehaviors
{
    public static class ScrollViewerBehavior
    {
        static ScrollViewerBehavior()
        {
            // Callbacks fire only when the value changes, so setting 0 on a fresh viewer matches
            // the default and scrolls nothing.
            var horizontalOffsetMetadata = new FrameworkPropertyMetadata((double) 0, OnHorizontalOffsetChanged);
            HorizontalOffsetProperty = DependencyProperty.RegisterAttached("HorizontalOffset", typeof(double),
                typeof(ScrollViewerBehavior), horizontalOffsetMetadata);
            
            var verticalOffsetMetadata = new FrameworkPropertyMetadata((double)0, OnVerticalOffsetChanged);
            VerticalOffsetProperty = DependencyProperty.RegisterAttached("VerticalOffset", typeof(double),
                typeof(ScrollViewerBehavior), verticalOffsetMetadata);
        }



        #region HorizontalOffset Attached Dependency Property
        public static readonly DependencyProperty HorizontalOffsetProperty;

        private static void OnHorizontalOffsetChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            // The target must be a ScrollViewer, since this cast has no fallback.
            var scrollViewer = (ScrollViewer)d;
            scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
        }

        public static double GetHorizontalOffset(ScrollViewer sv)
        {
            return (double)sv.GetValue(HorizontalOffsetProperty);
        }

        public static void SetHorizontalOffset(ScrollViewer sv, double value)
        {
            sv.SetValue(HorizontalOffsetProperty, value);
        }
        #endregion

        #region VerticalOffset Attached Dependency Property
        public static readonly DependencyProperty VerticalOffsetProperty;

        #region Event Callbacks
        /// <summary>
        /// Setting the same offset again after the user has scrolled away does not run this
        /// callback, because the stored value has not changed.
        /// </summary>
        private static void OnVerticalOffsetChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var scrollViewer = (ScrollViewer)d;
            scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
        }


        #endregion

        #region Property methods
        public static double GetVerticalOffset(DependencyObject d)
        {
            return (double)d.GetValue(VerticalOffsetProperty);
        }
        public static void SetVerticalOffset(DependencyObject d, double value)
        {
            d.SetValue(VerticalOffsetProperty, value);
        }
        #endregion
        #endregion


    }
}
