/*
 * Draws breakpoint and blocked-thread markers onto a WPF DrawingContext from brushes, pens and
 * sizes loaded once out of a XAML resource dictionary. The static constructor fills every shared
 * field, freezing each brush, and builds two frozen geometries centred on the origin. Render then
 * reads an InterruptBehaviourStatus flag set and draws a filled circle, an optional cross over it
 * and an optional arrow. Each geometry is cloned and translated to the requested centre on every
 * draw.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Reference;

namespace DALLETRA.Rendering.Visuals
{
    internal static class BreakpointRenderer
    {
        /// <summary>
        /// Used for both radii of the breakpoint ellipse, so the marker is always a circle.
        /// </summary>
        public static readonly double BreakpointRadius;
        /// <summary>
        /// Half the arm length of the conditions cross; the cross spans twice this along each axis.
        /// </summary>
        public static readonly double BreakpointConditionsSymbolHalfHeight;
        /// <summary>
        /// Frozen in the static constructor, so it can be shared by every caller and cannot be
        /// changed after loading.
        /// </summary>
        public static readonly Brush EnabledBreakpointFillBrush;
        public static readonly Brush DisabledBreakpointFillBrush;
        /// <summary>
        /// One outline pen serves both enabled and disabled circles; only the fill differs.
        /// </summary>
        public static readonly Pen BreakpointOutlinePen;
        public static readonly Geometry BreakpointConditionsSymbol;
        public static readonly Geometry BlockedThreadSymbol;
        public static readonly Pen EnabledBreakpointConditionsSymbolPen;
        public static readonly Pen DisabledBreakpointConditionsSymbolPen;
        public static readonly Brush BlockedThreadFillBrush;
        public static readonly Pen BlockedThreadOutlinePen;

        /// <summary>
        /// Runs once before first use of the class; any failure here, such as a missing resource
        /// key, surfaces as a type initialization error on every later access.
        /// </summary>
        static BreakpointRenderer()
        {
            var dictionary = new ResourceDictionary();
            // The pack URI resolves only if Breakpoint.xaml is compiled as a resource into the
            // DALLETRA.Rendering assembly.
            dictionary.Source = new Uri("pack://application:,,,/DALLETRA.Rendering;component/Resources/Breakpoint.xaml");

            BreakpointRadius = TransformDrawingVisual.FindResource<double>(dictionary, "BreakpointRadius");
            BreakpointConditionsSymbolHalfHeight = TransformDrawingVisual.FindResource<double>(dictionary, "BreakpointConditionsSymbolHalfHeight");
            EnabledBreakpointFillBrush = TransformDrawingVisual.FindResource<Brush>(dictionary, "EnabledBreakpointFillBrush");
            EnabledBreakpointFillBrush.Freeze();
            DisabledBreakpointFillBrush = TransformDrawingVisual.FindResource<Brush>(dictionary, "DisabledBreakpointFillBrush");
            DisabledBreakpointFillBrush.Freeze();
            // CreateFrozenPen combines the brush and thickness resources named by the two keys
            // into one pen.
            BreakpointOutlinePen = TransformDrawingVisual.CreateFrozenPen(dictionary, "BreakpointOutlineBrush", "BreakpointStrokeThickness");
            // Must come after BreakpointConditionsSymbolHalfHeight is assigned, since the builder
            // reads it; called earlier it would see 0 and draw a zero-length cross.
            BreakpointConditionsSymbol = CreateBreakpointConditionsSymbol();
            BlockedThreadSymbol = CreateBlockedThreadSymbol();
            EnabledBreakpointConditionsSymbolPen = TransformDrawingVisual.CreateFrozenPen(dictionary, "EnabledBreakpointConditionsSymbolBrush", "BreakpointConditionsSymbolPenThickness");
            DisabledBreakpointConditionsSymbolPen = TransformDrawingVisual.CreateFrozenPen(dictionary, "DisabledBreakpointConditionsSymbolBrush", "BreakpointConditionsSymbolPenThickness");
            BlockedThreadFillBrush = TransformDrawingVisual.FindResource<Brush>(dictionary, "BlockedThreadFillBrush");
            BlockedThreadFillBrush.Freeze();
            BlockedThreadOutlinePen = TransformDrawingVisual.CreateFrozenPen(dictionary, "BlockedThreadOutlinelBrush", "BlockedThreadOutlineThickness");
        }

        /// <summary>
        /// Builds two open, stroked line figures through the origin; with a half-height of 3 they
        /// run from (-3,0) to (3,0) and from (0,-3) to (0,3).
        /// </summary>
        private static Geometry CreateBreakpointConditionsSymbol()
        {
            var plusSegment = new LineSegment(new Point(BreakpointConditionsSymbolHalfHeight, 0), true);
            var PlusFigure = new PathFigure(new Point(-BreakpointConditionsSymbolHalfHeight, 0), new[] { plusSegment }, false);
            plusSegment = new LineSegment(new Point(0, BreakpointConditionsSymbolHalfHeight), true);
            var minusFigure = new PathFigure(new Point(0, -BreakpointConditionsSymbolHalfHeight), new[] { plusSegment }, false);
            var figures = new PathFigureCollection(); figures.Add(PlusFigure); figures.Add(minusFigure);

            var geometry = new PathGeometry();
            geometry.Figures = figures;
            // Frozen so the shared instance is immutable; Render clones it before setting a
            // Transform.
            geometry.Freeze();
            return geometry;
        }

        /// <summary>
        /// Builds a right-pointing arrow from fixed numbers: a shaft rectangle from x -5 to 0, y -2
        /// to 2, and a closed triangle (0,-5), (6,0), (0,5), so the tip sits 6 units right of
        /// centre.
        /// </summary>
        private static Geometry CreateBlockedThreadSymbol()
        {
            Geometry rect = new RectangleGeometry(new Rect(-5, -2, 5, 4));

            var path = new PathGeometry();
            var pathFigure = new PathFigure();
            pathFigure.IsClosed = true;
            pathFigure.StartPoint = new Point(0, -5);
            var pathSegments = new PathSegmentCollection();
            pathSegments.Add(new LineSegment { Point = new Point(6, 0) });
            pathSegments.Add(new LineSegment { Point = new Point(0, 5) });
            pathSegments.Add(new LineSegment { Point = new Point(0, -5) });
            pathFigure.Segments = pathSegments;
            var pathFigureCollection = new PathFigureCollection();
            pathFigureCollection.Add(pathFigure);
            path.Figures = pathFigureCollection;

            // Union merges the two shapes into one outline, removing the shared edge at x = 0 so
            // the outline pen traces only the outer border.
            var result = new CombinedGeometry(rect, path);
            result.GeometryCombineMode = GeometryCombineMode.Union;
            result.Freeze();
            return result;
        }

        /// <summary>
        /// Draws the markers centred on centre. The breakpoint circle appears only when the
        /// Breakpoint flag is set, but the blocked-thread arrow is drawn whenever
        /// showBlockedThread is true.
        /// </summary>
        public static void Render(DrawingContext c, Point centre, InterruptBehaviourStatus status, bool showBlockedThread)
        {
            // A bitwise test on the flags; Enabled and HasConditions are read only when this bit
            // is set.
            if ((status & InterruptBehaviourStatus.Breakpoint) > 0)
            {
                var radius = BreakpointRadius;
                var enabled = (status & InterruptBehaviourStatus.Enabled) > 0;

                if (enabled)
                {
                    c.DrawEllipse(EnabledBreakpointFillBrush, BreakpointOutlinePen, centre, radius, radius);
                }
                else
                {
                    c.DrawEllipse(DisabledBreakpointFillBrush, BreakpointOutlinePen, centre, radius, radius);
                }

                // Nested in the Breakpoint branch, so HasConditions alone draws nothing.
                if ((status & InterruptBehaviourStatus.HasConditions) > 0)
                {
                    // The stored geometry is frozen, so it is cloned to get a copy whose Transform
                    // can be set.
                    var symbol = BreakpointConditionsSymbol.Clone();
                    symbol.Transform = new TranslateTransform(centre.X, centre.Y);

                    if (enabled)
                    {
                        c.DrawGeometry(null, EnabledBreakpointConditionsSymbolPen, symbol);
                    }
                    else
                    {
                        c.DrawGeometry(null, DisabledBreakpointConditionsSymbolPen, symbol);
                    }
                }
            }

            // Independent of the status flags, so the arrow can appear with no breakpoint circle.
            if (showBlockedThread)
            {
                var symbol = BlockedThreadSymbol.Clone();
                symbol.Transform = new TranslateTransform(centre.X, centre.Y);
                c.DrawGeometry(BlockedThreadFillBrush, BlockedThreadOutlinePen, symbol);
            }
        }
    }
}
