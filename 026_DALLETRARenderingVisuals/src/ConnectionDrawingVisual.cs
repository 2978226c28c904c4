/*
 * Draws one connection between diagram items as a WPF drawing: an open polyline with rounded
 * corners, an arrowhead at its last point, and a wide invisible stroke under the line that catches
 * the mouse. The view model's ShapePoints drive all of it: Render turns them into a PathGeometry,
 * snaps the visible stroke to pixels with guidelines, and rebuilds the geometry used to mark the
 * connection as selected. Render runs when the visual gets a parent and again when ShapePoints or
 * IsHighlighted change. Property changes that affect only the selection glyphs or the pens are
 * handled without a full redraw. The line pens are static and shared by every connection, and
 * their thickness is rescaled for the screen's DPI once per process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal class ConnectionDrawingVisual : SizeChangingDrawingVisual
    {
         #region Fields (29)

        /// <summary>
        /// The arrowhead is a triangle 5 units long along the line and 5 units wide across it, with
        /// its tip on the connection's last point.
        /// </summary>
        private static readonly double s_arrowHeight = 5;
        private static readonly double s_halfArrowWidth = 2.5;

        /// <summary>
        /// Set in the static constructor: radius 5, diameter 10, and an arc size of 5 by 5, so each
        /// rounded corner is a quarter circle of radius 5.
        /// </summary>
        private static readonly Size s_arcSize;
        private static readonly double s_arcRadius;
        private static readonly double s_arcDiameter;
        /// <summary>
        /// Static, so the DPI rescaling of the shared line pens happens once for all connections,
        /// on the first Render that finds a PresentationSource.
        /// </summary>
        private static bool s_penThicknessesAdjusted = false;

        public static readonly Brush ArrowheadBrush;
        public static readonly Pen ArrowheadPen;
        public static readonly Pen HitRegionPen;
        public static readonly Pen TransmissionGuaranteedHighlightPen;
        public static readonly Pen TransmissionGuaranteedPen;
        public static readonly Pen TransmissionNotGuaranteedHighlightPen;
        public static readonly Pen TransmissionNotGuaranteedPen;

        /// <summary>
        /// Template pen from the resource dictionary; each instance works on its own clone through
        /// DragGlyphPen, so one connection's glyph thickness does not change another's.
        /// </summary>
        private static readonly Pen s_dragGlyphPen;

        public static readonly Brush DragGlyphBrush;

        private ConnectionVisualViewModel m_viewModel;
        /// <summary>
        /// Direction of the cached m_arrowGeometry; null until the first arrow is built, which
        /// forces that first build.
        /// </summary>
        private Direction? m_arrowDirection;
        private Geometry m_arrowGeometry;

        // ------======--------======--------======--------======--------======--------======--------======--------======

        #endregion Fields

         #region Methods (19)

        static ConnectionDrawingVisual()
        {
            // Loads Connection.xaml from the DALLETRA.Rendering assembly through a pack URI, once
            // per process, and reads every pen and brush this class uses from it.
            var resourceDictionary = new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/DALLETRA.Rendering;component/Resources/Connection.xaml")
            };

            // Pens
            TransmissionGuaranteedPen = FindResource<Pen>(resourceDictionary, "TransmissionGuaranteedPen");
            TransmissionNotGuaranteedPen = FindResource<Pen>(resourceDictionary, "TransmissionNotGuaranteedPen");
            TransmissionGuaranteedHighlightPen =
              FindResource<Pen>(resourceDictionary, "TransmissionGuaranteedHighlightPen");
            TransmissionNotGuaranteedHighlightPen =
              FindResource<Pen>(resourceDictionary, "TransmissionNotGuaranteedHighlightPen");
            ArrowheadBrush = FindResource<Brush>(resourceDictionary, "ArrowheadBrush");
            ArrowheadPen = FindResource<Pen>(resourceDictionary, "ArrowheadPen");
            // Cloned because SetHitRegionPenThickness changes its Thickness; the clone is an
            // unfrozen copy, separate from the instance held in the dictionary.
            HitRegionPen = FindResource<Pen>(resourceDictionary, "HitRegionPen").Clone();

            s_dragGlyphPen = FindResource<Pen>(resourceDictionary, "DragGlyphPen");

            DragGlyphBrush = FindResource<Brush>(resourceDictionary, "DragGlyphBrush");

            // The diameter is the shortest segment length on both sides of a corner that still
            // allows a rounded corner (see UseArcAtPoint).
            s_arcRadius = 5.0;
            s_arcDiameter = 2 * s_arcRadius;
            s_arcSize = new Size(s_arcRadius, s_arcRadius);
        }

        /// <summary>
        /// The constructor does not draw; the first Render happens in OnVisualParentChanged once
        /// the visual is attached to a parent.
        /// </summary>
        public ConnectionDrawingVisual(ConnectionVisualViewModel viewModel)
          : base(viewModel)
        {
            m_viewModel = viewModel;
            
            SetHitRegionPenThickness();
            DragGlyphPen = s_dragGlyphPen.Clone();
        }

        /// <summary>
        /// Divides the thickness of the four line pens by the device scale once, so their thickness
        /// from the resource dictionary counts in physical pixels rather than device-independent
        /// units. If no PresentationSource is reachable yet, nothing changes and the flag stays
        /// false, so a later Render tries again.
        /// </summary>
        private void AdjustPenThicknessesForPixelsIfNecessary()
        {
            if (!s_penThicknessesAdjusted)
            {
                var presentationSource = FindPresentationSource();
                if (presentationSource != null)
                {
                    s_penThicknessesAdjusted = true;
                    var dpiTransform = presentationSource.CompositionTarget.TransformToDevice;
                    // Example: at 150% scaling M11 is 1.5, so the factor is about 0.667 and a pen
                    // of thickness 1.5 becomes 1.0, which is 1.5 physical pixels.
                    var dpiFactor = 1 / dpiTransform.M11;
                    AdjustPenThicknessForPixels(TransmissionGuaranteedPen, dpiFactor);
                    AdjustPenThicknessForPixels(TransmissionNotGuaranteedPen, dpiFactor);
                    AdjustPenThicknessForPixels(TransmissionGuaranteedHighlightPen, dpiFactor);
                    AdjustPenThicknessForPixels(TransmissionNotGuaranteedHighlightPen, dpiFactor);
                }
            }
        }

        /// <summary>
        /// Walks up from this visual through ContainerVisual.Parent or FrameworkElement.Parent
        /// until PresentationSource.FromDependencyObject returns a source. It returns null if the
        /// chain ends first or reaches an object that is neither type.
        /// </summary>
        private PresentationSource FindPresentationSource()
        {
            DependencyObject reference = this;
            PresentationSource presentationSource = null;
            while (reference != null && presentationSource == null)
            {
                presentationSource = PresentationSource.FromDependencyObject(reference);

                var visual = reference as ContainerVisual;
                var element = reference as FrameworkElement;
                if (visual != null)
                {
                    reference = visual.Parent;
                }
                else if (element != null)
                {
                    reference = element.Parent;
                }
                else
                {
                    reference = null;
                }
            }
            return presentationSource;
        }

        private void AdjustPenThicknessForPixels(Pen pen, double dpiFactor) => pen.Thickness *= dpiFactor;

        public virtual Pen DragGlyphPen { get; private set; }

        /// <summary>
        /// Redraws when the visual is attached, not when it is detached; attaching is also when a
        /// PresentationSource can first be found for the DPI adjustment.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            if (Parent != null)
            {
                Render(m_viewModel);
            }
        }

        /// <summary>
        /// Needs at least two shape points: the arrow direction is taken from the last two points.
        /// The DPI adjustment runs first so the pen chosen below already has its final thickness.
        /// </summary>
        protected virtual void Render(ConnectionVisualViewModel viewModel)
        {
            AdjustPenThicknessesForPixelsIfNecessary();

            var shapePoints = viewModel.ShapePoints;

            using (var context = RenderOpen())
            {
                var figure = CreatePathFigure(shapePoints);
                var figureCollection = new PathFigureCollection
                {
                  figure
                };
                var geometry = new PathGeometry
                {
                    Figures = figureCollection
                };

                // Draw line for the connection.
                var pen = SelectPen(viewModel);
                // The guidelines are built with the visible pen's thickness, and the hit-region
                // stroke is drawn before they are pushed, so only the visible line is snapped to
                // pixels.
                var guidelineSet = GetGuidelineSet(shapePoints, pen);

                // Draw thick invisible pen geometry to allow for user mouse interaction.
                context.DrawGeometry(brush: null, pen: HitRegionPen, geometry: geometry);

                // The guideline set applies only to draws between this push and the matching Pop,
                // so the arrowhead below is not snapped.
                context.PushGuidelineSet(guidelineSet);
                context.DrawGeometry(brush: null, pen: pen, geometry: geometry);
                context.Pop();

                var lastPoint = shapePoints.Last();
                var horizontalArrowDirection = GetArrowDirection(shapePoints[shapePoints.Length - 2], lastPoint);
                var arrowGeometry = GetArrowGeometry(horizontalArrowDirection);
                // Arrow triangles are built with their tip at (0,0); this translation moves the
                // tip onto the last shape point. The cached geometry is reused, so its transform
                // is replaced on every Render.
                arrowGeometry.Transform = new TranslateTransform(lastPoint.X, lastPoint.Y);

                context.DrawGeometry(
                    ArrowheadBrush,
                    ArrowheadPen,
                    arrowGeometry);
            }

            // Rebuilt on every Render so the selection shape follows the new segments; the glyphs
            // are redrawn only if the view model says the connection is selected.
            SelectionIndicatorGeometry = GetSelectionIndicatorGeometry();

            if (m_viewModel.IsSelected)
            {
                ShowSelectionIndicator();
            }

            OnSizeChanged();
        }


        /// <summary>
        /// Chooses one of four shared pens from two flags: transmission guaranteed or not, and
        /// highlighted or not. Example: guaranteed and not highlighted gives
        /// TransmissionGuaranteedPen.
        /// </summary>
        private Pen SelectPen(ConnectionVisualViewModel viewModel)
        {
            var transmissionGuaranteed = viewModel.TransmissionGuaranteed;
            var isHighlighted = viewModel.IsHighlighted;

            Pen pen;
            if (transmissionGuaranteed && isHighlighted != false)
            {
                pen = TransmissionGuaranteedHighlightPen;
            }
            else if (transmissionGuaranteed)
            {
                pen = TransmissionGuaranteedPen;
            }
            else if (isHighlighted)
            {
                pen = TransmissionNotGuaranteedHighlightPen;
            }
            else
            {
                pen = TransmissionNotGuaranteedPen;
            }
            return pen;
        }

        /// <summary>
        /// Adds one vertical guideline per distinct X and one horizontal guideline per distinct Y
        /// among the shape points, each moved by half the pen thickness. Example: points at X 10
        /// and 50 with a 1-unit pen give X guidelines at 10.5 and 50.5.
        /// </summary>
        private GuidelineSet GetGuidelineSet(Point[] points, Pen pen)
        {
            var halfThickness = pen.Thickness / 2;

            var guidelines = new GuidelineSet();
            foreach (var guideline in points.Select(p => p.X).Distinct())
            {
                var x = guideline;
                guidelines.GuidelinesX.Add(x + halfThickness);
            }
            foreach (var guideline in points.Select(p => p.Y).Distinct())
            {
                var y = guideline;
                guidelines.GuidelinesY.Add(y + halfThickness);
            }
            return guidelines;
        }

        /// <summary>
        /// Joins the view model's segment bounding rectangles into a chain of nested
        /// CombinedGeometry objects, each new one holding the previous result as Geometry1 and the
        /// next rectangle as Geometry2. Example: three rectangles give ((null, R0), R1), R2. With
        /// no rectangles the result is null.
        /// </summary>
        private Geometry GetSelectionIndicatorGeometry()
        {
            var rectangles = m_viewModel.GetLineSegmentBoundingRectangles();
            Geometry combinedGeometry = null;
            CombinedGeometry combinedRect = null;
            for (int i = 0; i < rectangles.Length; i++)
            {
                combinedRect = new CombinedGeometry();
                combinedRect.Geometry1 = combinedGeometry;
                combinedRect.Geometry2 = new RectangleGeometry(rectangles[i]);
                combinedGeometry = combinedRect;
            }

            return combinedRect;
        }

        /// <summary>
        /// Clears the selection indicator's children and adds one child DrawingVisual per segment.
        /// Each child draws a square glyph at the segment's midpoint and a transparent band over
        /// the whole segment.
        /// </summary>
        protected override void ShowSelectionIndicator()
        {
            base.ShowSelectionIndicator();

            var drawingVisual = SelectionIndicator;
            drawingVisual.Children.Clear();

            var pen = DragGlyphPen;
            // Thickness is copied from the view model each time, so the glyphs use its current
            // value even if no DragGlyphPenThickness change was received.
            pen.Thickness = m_viewModel.DragGlyphPenThickness;

            var radius = m_viewModel.DragGlyphRadius;

            Point[] points = m_viewModel.ShapePoints;
            if (points != null)
            {
                for (int i = 0, length = points.Length - 1; i < length; i++)
                {
                    // Midpoint of segment i. Example: (0,0) to (0,40) with radius 4 gives a glyph
                    // square at (-4,16) of size 8 by 8.
                    var midPoint = new Point(
                      points[i].X + (points[i + 1].X - points[i].X) / 2,
                      points[i].Y + (points[i + 1].Y - points[i].Y) / 2);
                    var visual = new DrawingVisual();
                    // Only exactly equal X values count as vertical; any other segment takes the
                    // horizontal branch below.
                    var isVertical = points[i].X == points[i + 1].X;
                    using (var context = visual.RenderOpen())
                    {
                        context.DrawRectangle(
                            DragGlyphBrush,
                            pen,
                            new Rect(
                              midPoint.X - radius,
                              midPoint.Y - radius,
                              2 * radius,
                              2 * radius));

                        Point topLeft, bottomRight;
                        if (isVertical)
                        {
                            if (points[i].Y < points[i + 1].Y)
                            {
                                // Points are arranged from top to bottom.
                                topLeft = points[i];
                                topLeft.X -= radius;
                                bottomRight = points[i + 1];
                                bottomRight.X += radius;
                            }
                            else
                            {
                                // Points are arranged from bottom to top.
                                topLeft = points[i + 1];
                                topLeft.X -= radius;
                                bottomRight = points[i];
                                bottomRight.X += radius;
                            }
                        }
                        else
                        {
                            if (points[i].X < points[i + 1].X)
                            {
                                // Points are arranged from left to right.
                                topLeft = points[i];
                                topLeft.Y -= radius;
                                bottomRight = points[i + 1];
                                bottomRight.Y += radius;
                            }
                            else
                            {
                                // Points are arranged from right to left.
                                topLeft = points[i + 1];
                                topLeft.Y -= radius;
                                bottomRight = points[i];
                                bottomRight.Y += radius;
                            }
                        }

                        // The band covers the segment and reaches radius past it on both sides
                        // across its length. Example: (0,40) to (0,0) with radius 4 gives corners
                        // (-4,0) and (4,40).
                        var rect = new Rect(topLeft, bottomRight);
                        // A transparent brush with no pen draws nothing visible, but unlike a null
                        // brush it still takes part in WPF hit testing, so the whole band responds
                        // to the mouse.
                        context.DrawRectangle(Brushes.Transparent, pen: null, rectangle: rect);
                    }
                    drawingVisual.Children.Add(visual);
                }
            }
        }

        /// <summary>
        /// Clears the glyph children as well, so the next ShowSelectionIndicator starts from an
        /// empty list.
        /// </summary>
        protected override void HideSelectionIndicator()
        {
            base.HideSelectionIndicator();

            SelectionIndicator.Children.Clear();
        }

        /// <summary>
        /// The base handler runs first; this switch then reacts only to the properties listed and
        /// ignores all others.
        /// </summary>
        protected override void ViewModel_PropertyChanged(
          object sender,
          PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                // A new inflation factor changes both the width of the invisible hit stroke and
                // the selection shape, so both are refreshed without redrawing the line.
                case nameof(m_viewModel.HitRectangleInflationFactor):
                    SetHitRegionPenThickness();
                    SelectionIndicatorGeometry = GetSelectionIndicatorGeometry();
                    break;
                case nameof(m_viewModel.DragGlyphPenThickness):
                    DragGlyphPen.Thickness = m_viewModel.DragGlyphPenThickness;
                    break;
                // The glyph size changed, so the glyphs are redrawn, but only while the connection
                // is selected.
                case nameof(m_viewModel.DragGlyphRadius):
                    if (m_viewModel.IsSelected)
                    {
                        ShowSelectionIndicator();
                    }
                    break;
                // Only these two properties cause a full Render; other changes that affect the
                // line are not handled in this switch.
                case nameof(m_viewModel.ShapePoints):
                case nameof(m_viewModel.IsHighlighted):
                    Render(m_viewModel);
                    break;
            }
        }

        /// <summary>
        /// The stroke is centred on the line, so doubling the factor makes the hit region reach
        /// that far on each side. Example: a factor of 3 gives a 6-unit pen, 3 units each side.
        /// </summary>
        private void SetHitRegionPenThickness()
        {
            HitRegionPen.Thickness = m_viewModel.HitRectangleInflationFactor * 2;
        }

        /// <summary>
        /// A change in X is checked first, so a segment is horizontal whenever its X values differ;
        /// if both points are equal the result is Up.
        /// </summary>
        private static Direction GetArrowDirection(Point penultimatePoint, Point lastPoint)
        {
            if (penultimatePoint.X < lastPoint.X)
            {
                return Direction.Right;
            }
            else if (penultimatePoint.X > lastPoint.X)
            {
                return Direction.Left;
            }
            else if (penultimatePoint.Y < lastPoint.Y)
            {
                return Direction.Down;
            }
            else
            {
                return Direction.Up;
            }
        }

        /// <summary>
        /// Builds a new triangle only on the first call or when the direction changes; otherwise
        /// the same geometry object is returned and reused.
        /// </summary>
        private Geometry GetArrowGeometry(Direction arrowDirection)
        {
            if (m_arrowDirection.GetValueOrDefault() != arrowDirection || !m_arrowDirection.HasValue)
            {
                m_arrowDirection = arrowDirection;
                switch (arrowDirection)
                {
                    case Direction.Up:
                        m_arrowGeometry = CreateUpArrow();
                        break;

                    case Direction.Down:
                        m_arrowGeometry = CreateDownArrow();
                        break;

                    case Direction.Right:
                        m_arrowGeometry = CreateRightArrow();
                        break;

                    default:
                        m_arrowGeometry = CreateLeftArrow();
                        break;
                }
            }
            return m_arrowGeometry;
        }

        /// <summary>
        /// Each arrow has its tip at (0,0) and its base s_arrowHeight behind it, opposite the
        /// direction of travel. With Y growing downward in WPF, the up arrow's base lies at Y = +5.
        /// </summary>
        private static Geometry CreateUpArrow()
        {
            return CreateTriangle(
              new Point(),
              new Point(s_halfArrowWidth, s_arrowHeight),
              new Point(-s_halfArrowWidth, s_arrowHeight));
        }

        private static Geometry CreateDownArrow()
        {
            return CreateTriangle(
              new Point(),
              new Point(-s_halfArrowWidth, -s_arrowHeight),
              new Point(s_halfArrowWidth, -s_arrowHeight));
        }

        private static Geometry CreateRightArrow()
        {
            return CreateTriangle(
              new Point(),
              new Point(-s_arrowHeight, s_halfArrowWidth),
              new Point(-s_arrowHeight, -s_halfArrowWidth));
        }

        private static Geometry CreateLeftArrow()
        {
            return CreateTriangle(
              new Point(),
              new Point(s_arrowHeight, -s_halfArrowWidth),
              new Point(s_arrowHeight, s_halfArrowWidth));
        }

        /// <summary>
        /// A closed path figure whose two line segments are stroked, so the arrowhead pen also
        /// outlines the side that closes the triangle.
        /// </summary>
        private static Geometry CreateTriangle(Point point1, Point point2, Point point3)
        {
            var segments = new[]
              {
                new LineSegment(point2, true),
                new LineSegment(point3, true)
              };
            var figure = new PathFigure(point1, segments, true);
            return new PathGeometry(new[] { figure });
        }

        /// <summary>
        /// Builds the connection's open path. Each point after the first gets a straight segment;
        /// where a corner can take an arc, the straight segment stops s_arcRadius short of the
        /// corner and an arc joins it to the next segment. Example: (0,0), (20,0), (20,30) gives a
        /// line to (15,0), an arc to (20,5), then a line to (20,30).
        /// </summary>
        private static PathFigure CreatePathFigure(Point[] points)
        {
            var pathFigure = new PathFigure
            {
                IsClosed = false
            };
            pathFigure.StartPoint = points[0];
            var segments = new PathSegmentCollection();
            var vertices = GetVertexInfos(points);

            // First point is the start point.
            // Last point doesn't need curves either.
            for (var i = 1; i < points.Length; i++)
            {
                if (vertices[i].CanAccommodateArc)
                {
                    // Moves the corner back toward points[i - 1] by the arc radius, so the arc
                    // that follows starts where this straight segment ends.
                    var modifiedPoint = GetPointModifiedForArc(points[i - 1], points[i]);
                    segments.Add(new LineSegment { Point = modifiedPoint });
                    // The next loop step draws its straight segment from the arc's end, which lies
                    // s_arcRadius past the corner along the outgoing segment.
                    segments.Add(GetArcSegment(vertices[i].CornerInfo, modifiedPoint));
                }
                else
                {
                    segments.Add(new LineSegment { Point = points[i] });
                }
            }
            pathFigure.Segments = segments;
            return pathFigure;
        }

        /// <summary>
        /// Despite the variable's name, the computed point is passed as the ArcSegment's end point:
        /// the start point moved s_arcRadius along each axis, with the signs picked by corner and
        /// sweep direction. Example: TopRight and Clockwise from (15,0) gives (20,5).
        /// </summary>
        private static ArcSegment GetArcSegment(CornerInfo info, Point point)
        {
            Point center;
            switch (info.Corner)
            {
                case Corner.TopRight:
                    center = (info.Direction == SweepDirection.Clockwise)
                    ? new Point(point.X + s_arcRadius, point.Y + s_arcRadius)
                    : new Point(point.X - s_arcRadius, point.Y - s_arcRadius);
                    break;
                case Corner.TopLeft:
                    center = (info.Direction == SweepDirection.Clockwise)
                    ? new Point(point.X + s_arcRadius, point.Y - s_arcRadius)
                    : new Point(point.X - s_arcRadius, point.Y + s_arcRadius);
                    break;
                case Corner.BottomRight:
                    center = (info.Direction == SweepDirection.Clockwise)
                    ? new Point(point.X - s_arcRadius, point.Y + s_arcRadius)
                    : new Point(point.X + s_arcRadius, point.Y - s_arcRadius);
                    break;
                default:
                    center = (info.Direction == SweepDirection.Clockwise)
                    ? new Point(point.X - s_arcRadius, point.Y - s_arcRadius)
                    : new Point(point.X + s_arcRadius, point.Y + s_arcRadius);
                    break;
            }
            // Radius 5 on both axes, no rotation, small arc, and stroked, so the arc is drawn with
            // the line's pen.
            return new ArcSegment(center, s_arcSize, 0.0, false, info.Direction, true);
        }

        /// <summary>
        /// Works out, for each point, whether it gets a rounded corner and which corner and sweep
        /// to use; first and last entries never get an arc.
        /// </summary>
        private static VertexInfo[] GetVertexInfos(Point[] points)
        {
            var vertexInfos = new VertexInfo[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                vertexInfos[i] = new VertexInfo
                {
                    CanAccommodateArc = UseArcAtPoint(i, points),
                    CornerInfo = GetCornerInfo(i, points)
                };
            }
            return vertexInfos;
        }

        /// <summary>
        /// Per-point result of GetVertexInfos, read by CreatePathFigure.
        /// </summary>
        private struct VertexInfo
        {
            public CornerInfo CornerInfo;
            public bool CanAccommodateArc;
        }

        // These enum names reflect where the corner of an orthogonal connection lies.
        private enum Corner
        {
            /// <summary>
            /// Used for the first and last points, which never get an arc.
            /// </summary>
            NotApplicable,
            TopRight,
            BottomRight,
            BottomLeft,
            TopLeft
        }

        private struct CornerInfo
        {
            public Corner Corner;
            public SweepDirection Direction;
        }

        /// <summary>
        /// Sorts a middle point by where its neighbours lie relative to each other, then by whether
        /// the incoming segment is vertical (same X as the previous point). Example: prev (0,0),
        /// point (20,0), next (20,30) is top left to bottom right with a horizontal incoming
        /// segment, which gives TopRight and Clockwise.
        /// </summary>
        private static CornerInfo GetCornerInfo(int pointIndex, Point[] points)
        {
            CornerInfo info = new CornerInfo();
            if (pointIndex == 0 || pointIndex == points.Length - 1)
            {
                // First and last points naver require arc segments.
                info.Corner = Corner.NotApplicable;
            }
            else
            {
                Point prevPoint = points[pointIndex - 1];
                Point point = points[pointIndex];
                Point nextPoint = points[pointIndex + 1];
                // Neighbours with equal X or equal Y match none of the first three tests and fall
                // through to the last branch.
                if (prevPoint.X < nextPoint.X && prevPoint.Y < nextPoint.Y)
                {
                    // Points are arranged from top left to bottom right.
                    info.Direction = prevPoint.X == point.X
                        ? SweepDirection.Counterclockwise
                        : SweepDirection.Clockwise;
                    info.Corner = prevPoint.X == point.X
                        ? Corner.BottomLeft
                        : Corner.TopRight;
                }
                else if (prevPoint.X < nextPoint.X && prevPoint.Y > nextPoint.Y)
                {
                    // Points are arranged from bottom left to top right.
                    info.Direction = prevPoint.X == point.X
                        ? SweepDirection.Clockwise
                        : SweepDirection.Counterclockwise;
                    info.Corner = prevPoint.X == point.X
                        ? Corner.TopLeft
                        : Corner.BottomRight;
                }
                else if (prevPoint.X > nextPoint.X && prevPoint.Y < nextPoint.Y)
                {
                    // Points are arranged from top right to bottom left.
                    info.Direction = prevPoint.X == point.X
                        ? SweepDirection.Clockwise
                        : SweepDirection.Counterclockwise;
                    info.Corner = prevPoint.X == point.X
                        ? Corner.BottomRight
                        : Corner.TopLeft;
                }
                else
                {
                    // Points are arranged from bottom right to top left.
                    info.Direction = prevPoint.X == point.X
                        ? SweepDirection.Counterclockwise
                        : SweepDirection.Clockwise;
                    info.Corner = prevPoint.X == point.X
                        ? Corner.TopRight
                        : Corner.BottomLeft;
                }
            }
            return info;
        }

        // Returns true if the point at the passed index is neither the first nor the last point and
        // both adjacent segments are long enough to accommodate an arc.
        private static bool UseArcAtPoint(int pointIndex, Point[] points)
        {
            if (pointIndex == 0 || pointIndex == points.Length - 1)
            {
                return false;
            }

            // Both adjacent segments must be at least 10 units long. Example: a corner joining
            // segments of 8 and 30 keeps a sharp corner.
            return GetDistance(points[pointIndex - 1], points[pointIndex]) >= s_arcDiameter
              && GetDistance(points[pointIndex], points[pointIndex + 1]) >= s_arcDiameter;
        }

        /// <summary>
        /// Measures along one axis only: the Y difference when X is equal, otherwise the X
        /// difference. Example: (0,0) to (3,4) gives 3.
        /// </summary>
        private static double GetDistance(Point p1, Point p2)
        {
            if (p1.X == p2.X)
            {
                return Math.Abs(p2.Y - p1.Y);
            }
            else
            {
                return Math.Abs(p2.X - p1.X);
            }
        }

        /// <summary>
        /// Returns nextPoint pulled back toward previousPoint by s_arcRadius on the axis where they
        /// differ, X checked first. Example: (0,0) to (20,0) gives (15,0).
        /// </summary>
        private static Point GetPointModifiedForArc(Point previousPoint, Point nextPoint)
        {
            if (previousPoint.X < nextPoint.X)
            {
                return new Point(nextPoint.X - s_arcRadius, nextPoint.Y);
            }
            else if (previousPoint.X > nextPoint.X)
            {
                return new Point(nextPoint.X + s_arcRadius, nextPoint.Y);
            }
            else if (previousPoint.Y < nextPoint.Y)
            {
                return new Point(nextPoint.X, nextPoint.Y - s_arcRadius);
            }
            else
            {
                return new Point(nextPoint.X, nextPoint.Y + s_arcRadius);
            }
        }

        /// <summary>
        /// Screen directions for the arrowhead, with Down meaning increasing Y.
        /// </summary>
        private enum Direction
        {
            Up,
            Down,
            Right,
            Left
        }

        #endregion Methods
    }
}
