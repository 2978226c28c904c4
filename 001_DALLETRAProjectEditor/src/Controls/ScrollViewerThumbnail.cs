/*
 * Holds the content size, viewport size and scroll offsets of a scrolled area, plus a
 * VisualContent and thumb styling, and keeps them consistent through coercion callbacks. Viewport
 * sizes are clamped to zero or more, content sizes are raised to at least the viewport, and
 * offsets are held between zero and content minus viewport. A change to a viewport size re-coerces
 * the matching content size. A template thumb named PART_Thumb feeds drag deltas into the offsets,
 * which coercion then clamps.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DALLETRA.ProjectEditor.Controls
{
    /// <summary>
    /// Expects a Thumb named PART_Thumb in its template; without one no drag handler is attached,
    /// and the offsets change only when set from outside.
    /// </summary>
    [TemplatePart(Name = "PART_Thumb", Type=typeof(Thumb))]
    public class ScrollViewerThumbnail : Control
    {
        #region Public Dependency Properties

        /// <summary>
        /// All ten fields are assigned in the static constructor, which sets their defaults and
        /// callbacks.
        /// </summary>
        public static readonly DependencyProperty ThumbBorderProperty;
        public static readonly DependencyProperty ThumbBorderThicknessProperty;
        public static readonly DependencyProperty ThumbBackgroundProperty;
        public static readonly DependencyProperty VisualContentProperty;
        public static readonly DependencyProperty ContentWidthProperty;
        public static readonly DependencyProperty ContentHeightProperty;
        public static readonly DependencyProperty ViewportWidthProperty;
        public static readonly DependencyProperty ViewportHeightProperty;
        public static readonly DependencyProperty HorizontalOffsetProperty;
        public static readonly DependencyProperty VerticalOffsetProperty;

        #endregion

        #region Static Constructor

        static ScrollViewerThumbnail()
        {
            // Points the default style key at this type so WPF looks up a theme style keyed by
            // ScrollViewerThumbnail; that style supplies the template and thumb.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ScrollViewerThumbnail),
                new FrameworkPropertyMetadata(typeof(ScrollViewerThumbnail)));

            FrameworkPropertyMetadata metadata;

            // A single brush instance serves as the default border for every control of this type.
            metadata = 
                new FrameworkPropertyMetadata(
                    new SolidColorBrush(Colors.Cyan) { Opacity = 0.5 });

            ThumbBorderProperty = 
                DependencyProperty.Register(
                    "ThumbBorder", 
                    typeof(Brush), 
                    typeof(ScrollViewerThumbnail), 
                    metadata);

            metadata =
                new FrameworkPropertyMetadata(
                    new Thickness()
                    {
                        Left = 1d, 
                        Top = 1d,
                        Right = 1d,
                        Bottom = 1d
                    });

            ThumbBorderThicknessProperty = 
                DependencyProperty.Register(
                    "ThumbBorderThickness", 
                    typeof(Thickness), 
                    typeof(ScrollViewerThumbnail), 
                    metadata);

            metadata =
                new FrameworkPropertyMetadata(
                    new SolidColorBrush(Colors.LightBlue) { Opacity = 0.3 });

            ThumbBackgroundProperty = 
                DependencyProperty.Register(
                    "ThumbBackground", 
                    typeof(Brush), 
                    typeof(ScrollViewerThumbnail), 
                    metadata);

            VisualContentProperty =
                DependencyProperty.Register(
                    "VisualContent",
                    typeof(Visual),
                    typeof(ScrollViewerThumbnail));

            // The method group converts only to CoerceValueCallback, so the overload taking a
            // change callback and a coercion callback is chosen; null means no change callback,
            // and with no default given the Double default is 0.
            metadata =
                new FrameworkPropertyMetadata(
                    null,
                    CoerceContentWidth);

            ContentWidthProperty =
                DependencyProperty.Register(
                    "ContentWidth",
                    typeof(Double),
                    typeof(ScrollViewerThumbnail),
                    metadata);

            metadata =
                new FrameworkPropertyMetadata(
                    null,
                    CoerceContentHeight);

            ContentHeightProperty =
                DependencyProperty.Register(
                    "ContentHeight",
                    typeof(Double),
                    typeof(ScrollViewerThumbnail),
                    metadata);

            // Viewports get both callbacks: coercion keeps them non-negative, and the change
            // callback re-coerces the content size that depends on them.
            metadata =
                new FrameworkPropertyMetadata(
                    OnViewportWidthChanged, 
                    CoerceViewport);

            ViewportWidthProperty =
                DependencyProperty.Register(
                    "ViewportWidth",
                    typeof(Double),
                    typeof(ScrollViewerThumbnail),
                    metadata);

            metadata =
                new FrameworkPropertyMetadata(
                    OnViewportHeightChanged, 
                    CoerceViewport);

            ViewportHeightProperty =
                DependencyProperty.Register(
                    "ViewportHeight",
                    typeof(Double),
                    typeof(ScrollViewerThumbnail),
                    metadata);

            metadata =
                new FrameworkPropertyMetadata(
                    null,
                    CoerceHorizontalOffset);

            HorizontalOffsetProperty =
                DependencyProperty.Register(
                    "HorizontalOffset",
                    typeof(Double),
                    typeof(ScrollViewerThumbnail),
                    metadata);

            metadata =
                new FrameworkPropertyMetadata(
                    null,
                    CoerceVerticalOffset);

            VerticalOffsetProperty =
                DependencyProperty.Register(
                    "VerticalOffset",
                    typeof(Double),
                    typeof(ScrollViewerThumbnail),
                    metadata);
        }

        #endregion

        #region Coerce Callbacks

        /// <summary>
        /// Content width may not fall below the viewport width. With ViewportWidth 300, a requested
        /// 200 becomes 300 while 500 passes through; NaN fails the less-than test and is returned
        /// unchanged.
        /// </summary>
        static object CoerceContentWidth(DependencyObject d, object value)
        {
            var svt = d as ScrollViewerThumbnail;

            var dv = (Double)value;
            if (!(dv < svt.ViewportWidth))
            {
                return value;
            }

            return svt.ViewportWidth;
        }

        static object CoerceContentHeight(DependencyObject d, object value)
        {
            var svt = d as ScrollViewerThumbnail;

            var dv = (Double)value;
            if (!(dv < svt.ViewportHeight))
            {
                return value;
            }

            return svt.ViewportHeight;
        }

        /// <summary>
        /// Shared by both viewport properties: a negative size such as -5 becomes 0, while anything
        /// else, NaN included, is kept.
        /// </summary>
        static object CoerceViewport(DependencyObject d, object value)
        {
            var dv = (Double)value;
            var dmin = 0d;
            if (!(dv < dmin))
            {
                return value;
            }

            return dmin;
        }

        /// <summary>
        /// Content coercion reads the viewport, so a new viewport width must re-run it, or a
        /// ContentWidth below the new viewport would remain. CoerceValue works from the locally set
        /// value, so a content width raised earlier drops back to that value when the viewport
        /// shrinks.
        /// </summary>
        static void OnViewportWidthChanged(
            DependencyObject d, 
            DependencyPropertyChangedEventArgs args)
        {
            var svt = d as ScrollViewerThumbnail;
            svt.CoerceValue(ScrollViewerThumbnail.ContentWidthProperty);
        }

        static void OnViewportHeightChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs args)
        {
            var svt = d as ScrollViewerThumbnail;
            svt.CoerceValue(ScrollViewerThumbnail.ContentHeightProperty);
        }
        
        /// <summary>
        /// The largest horizontal offset is content minus viewport: with ContentWidth 1000 and
        /// ViewportWidth 400 the offset is held within 0 to 600.
        /// </summary>
        static object CoerceHorizontalOffset(DependencyObject d, object value)
        {
            var svt = d as ScrollViewerThumbnail;
            var hoff = (Double)value;
            var maxHOffset = svt.ContentWidth - svt.ViewportWidth;

            return CoerceOffset(svt, hoff, maxHOffset);
        }

        static object CoerceVerticalOffset(DependencyObject d, object value)
        {
            var svt = d as ScrollViewerThumbnail;
            var voff = (Double)value;
            var maxVOffset = svt.ContentHeight - svt.ViewportHeight;

            return CoerceOffset(svt, voff, maxVOffset);
        }

        /// <summary>
        /// A negative maximum is raised to 0 so the range never inverts, and the lower bound is
        /// checked first. With maxOffset 600, an offset of -20 returns 0 and 750 returns 600.
        /// </summary>
        static double CoerceOffset(ScrollViewerThumbnail svt, double offset, double maxOffset)
        {
            var dmin = 0d;

            if (maxOffset < dmin)
            {
                maxOffset = dmin;
            }

            if (offset < dmin)
            {
                return dmin;
            }

            if (offset > maxOffset)
            {
                return maxOffset;
            }

            return offset;
        }

        #endregion
        
        #region Public Properties

        public Brush ThumbBorder
        {
            get { return (Brush)GetValue(ThumbBorderProperty); }
            set { SetValue(ThumbBorderProperty, value); }
        }

        public Thickness ThumbBorderThickness
        {
            get { return (Thickness)GetValue(ThumbBorderThicknessProperty); }
            set { SetValue(ThumbBorderThicknessProperty, value); }
        }

        public Brush ThumbBackground
        {
            get { return (Brush)GetValue(ThumbBackgroundProperty); }
            set { SetValue(ThumbBackgroundProperty, value); }
        }

        public Visual VisualContent
        {
            get { return (Visual)GetValue(VisualContentProperty); }
            set { SetValue(VisualContentProperty, value); }
        }

        public Double ContentWidth
        {
            get { return (Double)GetValue(ContentWidthProperty); }
            set { SetValue(ContentWidthProperty, value); }
        }

        public Double ContentHeight
        {
            get { return (Double)GetValue(ContentHeightProperty); }
            set { SetValue(ContentHeightProperty, value); }
        }

        public Double ViewportWidth
        {
            get { return (Double)GetValue(ViewportWidthProperty); }
            set { SetValue(ViewportWidthProperty, value); }
        }

        public Double ViewportHeight
        {
            get { return (Double)GetValue(ViewportHeightProperty); }
            set { SetValue(ViewportHeightProperty, value); }
        }

        public Double HorizontalOffset 
        {
            get { return (Double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public Double VerticalOffset
        {
            get { return (Double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        #endregion

        #region Constructor

        public ScrollViewerThumbnail() : base()
        {

        }

        #endregion

        #region Visual and Logical Tree Overrides
        
        /// <summary>
        /// Runs each time a template is applied and hooks DragDelta on whatever thumb that template
        /// provides.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            var thumb = this.GetTemplateChild("PART_Thumb") as Thumb;
            if (thumb != null)
            {
                thumb.DragDelta += this.Thumb_DragDelta;
            }
        }

        #endregion

        #region Event Handling
        
        /// <summary>
        /// Drag deltas are added to the current offsets one to one and then pass through coercion,
        /// so dragging past an edge stops at 0 or at content minus viewport.
        /// </summary>
        void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            this.VerticalOffset += e.VerticalChange;
            this.HorizontalOffset += e.HorizontalChange;
        }

        #endregion
    }

}
