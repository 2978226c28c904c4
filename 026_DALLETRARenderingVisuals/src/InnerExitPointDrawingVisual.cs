/*
 * Draws an inner exit point as a rectangle with a rounded left end, overlaid by a square symbol
 * whose fill each derived type chooses. The outline and its selection indicator are built once and
 * shared; each instance installs the indicator, renders, then sets its connection point on the
 * view model.
 */
using System.Windows.Media;
using System.Windows;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    abstract class InnerExitPointDrawingVisual : InnerConnectorDrawingVisual
    {
        static Geometry s_outline;
        static Geometry s_selectionIndicator;

        abstract protected Brush GetSymbolFillBrush();

        static InnerExitPointDrawingVisual()
        {
            CreateGeometries();
        }

        private static void CreateGeometries()
        {
            s_outline = GetOutlineGeometry();
            s_selectionIndicator = GetSelectionIndicatorGeometry(s_outline);
        }

        private static Geometry GetOutlineGeometry()
        {
            // The rectangle over x 25-65 united with a radius-25 circle centred at (25,25) gives
            // bounds (0,0)-(65,50) with the rounded tip at (0,25).
            Geometry main = new RectangleGeometry(new Rect(25, 0, 40, 50));
            Geometry connectionPoint =
                new EllipseGeometry(new Point(25, 25), 25, 25);

            var cg = new CombinedGeometry(main, connectionPoint);
            cg.GeometryCombineMode = GeometryCombineMode.Union;
            cg.Freeze();
            return cg;
        }

        /// <summary>
        /// Create a new instance of the object.
        /// </summary>
        /// <param name="viewModel">The viewmodel that is driving this visual.</param>
        public InnerExitPointDrawingVisual(InnerExitPointVisualViewModel viewModel)
            : base(viewModel)
        {
            this.SelectionIndicatorGeometry = s_selectionIndicator;
            // Render calls the abstract GetSymbolFillBrush while the base constructor is still
            // running, so overrides must not rely on fields set in derived constructors.
            Render();
            SetConnectionBindingPoint();
        }

        private void SetConnectionBindingPoint()
        {
            var vm = this.ViewModel as ConnectorVisualViewModel;
            // (0,25) is the leftmost point of the outline; the view model must be a
            // ConnectorVisualViewModel, or the as-cast gives null and this assignment throws.
            vm.RelativeConnectionBindingPoint = new Point(0, 25);
        }

        /// <summary>
        /// Redraw with currently cached brushes, etc.
        /// </summary>
        protected virtual void Render()
        {
            using (DrawingContext dc = this.RenderOpen()) { Render(dc); }
        }

        /// <summary>
        /// Write the drawing using the given DrawingContext.
        /// </summary>
        /// <param name="dc">The DrawingContext to use.</param>
        protected virtual void Render(DrawingContext dc)
        {
            dc.DrawGeometry(
                ConnectorFillBrush,
                ConnectorOutlinePen,
                s_outline
            );

            // The 25-unit square spans x 15-40 and y 12.5-37.5, centred on the outline's vertical
            // middle at y 25.
            Geometry symbol = new RectangleGeometry(new Rect(15, 12.5, 25, 25));
            dc.DrawGeometry(
                this.GetSymbolFillBrush(),
                SymbolOutlinePen,
                symbol);
        }
    }
}
