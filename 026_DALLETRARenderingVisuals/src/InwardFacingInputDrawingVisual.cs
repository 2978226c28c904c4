/*
 * Draws a name box whose width follows the connector's user name, an arrow head on its right and a
 * circle overlapping the arrow tip, with a breakpoint marker at the circle's centre. Nothing is
 * drawn until the visual gets a parent. After that, relevant view model changes are collected and
 * rendered once IsBatchUpdating is false. Geometry is rebuilt only on early renders or after a
 * name change, and each rebuild updates the selection indicator, raises SizeChanged and moves the
 * connection binding point to the circle's right edge.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal class InwardFacingInputDrawingVisual : InnerConnectorDrawingVisual
    {
        /// <summary>
        /// Changes to these properties are filtered out before the render logic, so they never
        /// request a redraw.
        /// </summary>
        private static readonly string[] s_ignore = new[] {"Size", "TopLeft", "ZOrder", 
            "IsSelected", "SelectionOutlineThickness"};
        private static readonly double s_textHorizontalMargin = 10;
        private static readonly double s_textVerticalMargin = 10;

        private static readonly double s_selectionBoundaryMargin = 3;

        private bool m_renderRequested;
        /// <summary>
        /// Tri-state flag: null until a render through ManageBatchRender, true after a UserName
        /// change, and false after such a render. Render rebuilds geometry when it is null or true.
        /// </summary>
        private bool? m_nameChanged;

        private Geometry m_outlineGeometry;
        private Geometry m_selectionIndicatorGeometry;

        private Point m_centre;

        public InwardFacingInputDrawingVisual(InwardFacingInputVisualViewModel viewModel) 
            : base(viewModel)
        {
        }

        public InwardFacingInputVisualViewModel InwardFacingInputVisualViewModel
        {
            get { return ViewModel as InwardFacingInputVisualViewModel; }
        }
        /// <summary>
        /// Rendering happens here rather than in the constructor. Any render while m_nameChanged is
        /// still null also builds the geometry.
        /// </summary>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            if (Parent != null)
            {
                // Render with the element already in the visual tree
                Render();
            }
        }
        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);

            string name = e.PropertyName;
            if (PropertyNotToBeIgnored(name))
            {
                if (name == "UserName")
                    m_nameChanged = true;
                // IsBatchUpdating itself requests nothing, but its change still reaches
                // ManageBatchRender, so a render held back during a batch happens when the flag
                // clears.
                if (name != "IsBatchUpdating")
                    m_renderRequested = true;
                ManageBatchRender();
            }
        }
        private void ManageBatchRender()
        {
            if (m_renderRequested && !InwardFacingInputVisualViewModel.IsBatchUpdating)
            {
                m_renderRequested = false;
                Render();
                // Reset only after rendering, so the rebuild sees the name change first.
                m_nameChanged = false;
            }
        }
        private bool PropertyNotToBeIgnored(string name)
        {
            return !s_ignore.Contains(name);
        }
        protected virtual void Render()
        {
            // Equivalent to m_nameChanged ?? true.
            bool doRedoGeometries = m_nameChanged.HasValue ? (m_nameChanged.Value && m_nameChanged.HasValue) : true;
            string name = ConnectorUserName;
            FormattedText nameText = GetConnectorNameText(name);

            // The width never goes below 30, so a short or empty name still gets a usable box.
            double textWidth = Math.Max(nameText.Width, 30);
            double textHeight = nameText.Height;

            if (doRedoGeometries)
                CreateGeometries(textWidth, textHeight);

            using (DrawingContext context = RenderOpen())
            {
                context.DrawGeometry(InwardFacingInputFillBrush, InwardFacingConnectorOutlinePen, m_outlineGeometry);
                // The text is centred vertically on the circle and inset by half the horizontal
                // margin.
                context.DrawText(nameText, new Point(s_textHorizontalMargin / 2, m_centre.Y - nameText.Height / 2));
                
                var viewModel = (InwardFacingInputVisualViewModel)ViewModel;
                BreakpointRenderer.Render(context, m_centre, viewModel.BreakpointStatus, viewModel.IsBlocking);
            }

            if (doRedoGeometries)
            {
                // Size and binding point change only with a rebuild, so both are skipped
                // otherwise.
                OnSizeChanged();
                SetConnectionBindingPoint(m_centre.X + InwardFacingConnectorRadius, m_centre.Y);
            }
        }
        /// <summary>
        /// If InwardFacingConnectorRadius were 20, text 40 by 16 gives a 50 by 26 box with top
        /// max(0, 20 - 13) = 7. The arrow tip is then at (63,20), the circle is centred at (77,20)
        /// and the binding point is at (97,20).
        /// </summary>
        private void CreateGeometries(double textWidth, double textHeight)
        {
            double rectWidth = Math.Round(textWidth + s_textHorizontalMargin);
            double rectHeight = Math.Round(textHeight + s_textVerticalMargin);

            // Max(0, ...) keeps a box taller than the circle's diameter from starting above the
            // visual.
            double rectTop = Math.Max(0, InwardFacingConnectorRadius - rectHeight / 2);
            
            RectangleGeometry nameGeometry = new RectangleGeometry(
                new Rect(
                    new Point(0, rectTop),
                    new Point(rectWidth, rectTop + rectHeight)
                ));

            PathFigure pf = new PathFigure() { IsClosed = true };
            pf.StartPoint = new Point(rectWidth, rectTop);

            var pathSegmentCollection = new PathSegmentCollection();

            Point extent = new Point(rectWidth + rectHeight / 2,
                rectTop + rectHeight / 2);

            pathSegmentCollection.Add(new LineSegment(extent, false));
            pathSegmentCollection.Add(new LineSegment(new Point(rectWidth, rectTop + rectHeight), false));

            pf.Segments = pathSegmentCollection;
            var pfc = new PathFigureCollection();
            pfc.Add(pf);

            PathGeometry pathGeometry = new PathGeometry(pfc);

            Geometry nameAndConnectorHeadGeometry = new CombinedGeometry(nameGeometry,
                pathGeometry)
            {
                GeometryCombineMode = GeometryCombineMode.Union
            };
            Geometry nameAndConnectorHeadSelectionGeometry = Grow(nameAndConnectorHeadGeometry, s_selectionBoundaryMargin);

            // The circle's left edge lies 0.3 radius before the arrow tip, so the two shapes
            // overlap.
            m_centre = new Point(extent.X + 0.7 * InwardFacingConnectorRadius, extent.Y);

            EllipseGeometry connectorPathGeometry = new EllipseGeometry(
                m_centre,
                InwardFacingConnectorRadius,
                InwardFacingConnectorRadius);
            Geometry connectorPathSelectionGeometry = Grow(connectorPathGeometry, s_selectionBoundaryMargin);

            m_outlineGeometry = new CombinedGeometry(nameAndConnectorHeadGeometry, connectorPathGeometry)
            {
                GeometryCombineMode = GeometryCombineMode.Union
            };
            m_selectionIndicatorGeometry = new CombinedGeometry(nameAndConnectorHeadSelectionGeometry, connectorPathSelectionGeometry)
            {
                GeometryCombineMode = GeometryCombineMode.Union
            };

            m_outlineGeometry.Freeze();
            m_selectionIndicatorGeometry.Freeze();

            SelectionIndicatorGeometry = m_selectionIndicatorGeometry;
            RefreshSelectionIndicator();
        }
        private void SetConnectionBindingPoint(double x, double y)
        {
            InwardFacingInputVisualViewModel.RelativeConnectionBindingPoint = new Point(x, y);
        }
        private string ConnectorUserName
        {
            get { return InwardFacingInputVisualViewModel.UserName; }
        }
        private FormattedText GetConnectorNameText(string name)
        {
            return GetFormattedText(name, ConnectorNameEmSize, ConnectorNameTypeface);
        }
    }
}
