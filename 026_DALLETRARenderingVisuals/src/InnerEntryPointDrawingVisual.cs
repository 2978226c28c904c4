/*
 * Draws an entry point from outline, triangle and selection geometries that the static constructor
 * builds once per type, freezes and shares with every instance. The constructor installs the
 * selection geometry and draws the outline, the triangle in the subclass's brush and a breakpoint
 * marker. It then publishes the connection binding point to the view model. BreakpointStatus and
 * IsBlocking changes trigger a full redraw.
 */
using System.Windows;
using System.Windows.Media;
using DALLETRA.Rendering.Visuals;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal abstract class InnerEntryPointDrawingVisual : InnerConnectorDrawingVisual
    {
        private static Geometry s_outline;
        private static Geometry s_entrySymbol;
        private static Geometry s_selectionIndicator;

        static InnerEntryPointDrawingVisual()
        {
            CreateGeometries();
        }

        /// <summary>
        /// Called from Render during base construction, before a subclass constructor body runs, so
        /// overrides must not rely on state that the subclass sets up.
        /// </summary>
        protected abstract Brush GetSymbolFillBrush();

        private static void CreateGeometries()
        {
            s_outline = GetOutlineGeometry();
            s_entrySymbol = GetEntrySymbolGeometry();
            // Built from s_outline, so it must come after it.
            s_selectionIndicator = GetSelectionIndicatorGeometry(s_outline);
        }
        private static Geometry GetOutlineGeometry()
        {
            var r = new Rect(0, 0, 40, 50);
            var rectGeometry = new RectangleGeometry(r, 0, 0);
            // The circle spans x 15 to 65 and y 0 to 50, so the union is the 40 by 50 rectangle
            // with a half-disc bulging out to x = 65 on the right.
            var circleGeometry = new EllipseGeometry(new Point(40, 25), 25, 25);
            var combinedGeometry = new CombinedGeometry(rectGeometry, circleGeometry)
            {
                GeometryCombineMode = GeometryCombineMode.Union
            };
            combinedGeometry.Freeze();
            return combinedGeometry;
        }
        private static Geometry GetEntrySymbolGeometry()
        {
            // Points in the path are with respect to 0,0 at top left
            var pf = new PathFigure() { IsClosed = true };
            // A closed triangle pointing right, with its tip at (55,25) inside the bulge.
            pf.StartPoint = new Point(30, 10);

            var pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(new LineSegment { Point = new Point(55, 25) });
            pathSegmentCollection.Add(new LineSegment { Point = new Point(30, 40) });
            pathSegmentCollection.Add(new LineSegment { Point = new Point(30, 10) });
            pf.Segments = pathSegmentCollection;

            var pfc = new PathFigureCollection();
            pfc.Add(pf);

            var pathGeometry = new PathGeometry();
            pathGeometry.Figures = pfc;

            pathGeometry.Freeze();
            return pathGeometry;
        }

        protected InnerEntryPointDrawingVisual(InnerEntryPointVisualViewModel viewModel)
            : base(viewModel)
        {
            SelectionIndicatorGeometry = s_selectionIndicator;
            Render();
            SetConnectionBindingPoint();
        }

        /// <summary>
        /// (65,25) is the rightmost point of the outline, at mid-height.
        /// </summary>
        private void SetConnectionBindingPoint()
        {
            (ViewModel as ConnectorVisualViewModel).RelativeConnectionBindingPoint = new Point(65, 25);
        }

        protected override void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "BreakpointStatus":
                case "IsBlocking":
                    Render();
                    break;
            }
        }
        protected virtual void Render()
        {
            using (DrawingContext context = RenderOpen())
            {
                Render(context);
            }
        }
        protected virtual void Render(DrawingContext context)
        {
            context.DrawGeometry(ConnectorFillBrush, ConnectorOutlinePen, s_outline);
            context.DrawGeometry(GetSymbolFillBrush(), SymbolOutlinePen, s_entrySymbol);

            var viewModel = (InnerSocketVisualViewModel)ViewModel;
            // The marker sits at mid-height, 15 in from the left edge.
            var location = new Point(15, 25);
            BreakpointRenderer.Render(context, location, viewModel.BreakpointStatus, viewModel.IsBlocking);
        }
    }
}
