/*
 * Draws a circle on the left, a name box that overlaps it and sizes to the connector's user name,
 * and an arrow head on the box's right, all unioned into one outline. Rendering waits until the
 * visual has a parent and is held while IsBatchUpdating is true. Geometry is rebuilt on early
 * renders or after a name change. Each rebuild refreshes the selection indicator, raises
 * SizeChanged and puts the connection binding point at the circle's left edge.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    internal class InwardFacingOutputDrawingVisual : InnerConnectorDrawingVisual
    {
        /// <summary>
        /// Changes to the properties in this list never request a redraw.
        /// </summary>
        private static readonly string[] s_ignore = new[] {"Size", "TopLeft", "ZOrder", 
            "IsSelected", "SelectionOutlineThickness"};
        private static readonly double s_textHorizontalMargin = 10;
        private static readonly double s_textVerticalMargin = 10;

        private static readonly double s_selectionBoundaryMargin = 3;

        private bool m_renderRequested;
        /// <summary>
        /// Null until a render through ManageBatchRender, true after a UserName change, and false
        /// after such a render. Geometry is rebuilt while it is null or true.
        /// </summary>
        private bool? m_nameChanged;

        private Geometry m_outlineGeometry;
        private Geometry m_selectionIndicatorGeometry;

        /// <summary>
        /// Written only by CreateGeometries. Render keeps using the last values to place the text
        /// when geometry is not rebuilt.
        /// </summary>
        private double m_rectLeft;
        private double m_centreY;

        public InwardFacingOutputDrawingVisual(InwardFacingOutputVisualViewModel viewModel)
            : base (viewModel)
        {}

        public InwardFacingOutputVisualViewModel InwardFacingOutputVisualViewModel
        {
            get { return ViewModel as InwardFacingOutputVisualViewModel; }
        }
        /// <summary>
        /// The first render waits until a parent is attached.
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
                // A change to IsBatchUpdating requests nothing itself but still runs
                // ManageBatchRender, releasing any render held during the batch.
                if (name != "IsBatchUpdating")
                    m_renderRequested = true;
                ManageBatchRender();
            }
        }
        private void ManageBatchRender()
        {
            if (m_renderRequested && !InwardFacingOutputVisualViewModel.IsBatchUpdating)
            {
                m_renderRequested = false;
                Render();
                m_nameChanged = false;
            }
        }
        private bool PropertyNotToBeIgnored(string name)
        {
            return !s_ignore.Contains(name);
        }
        protected virtual void Render()
        {
            // Evaluates to m_nameChanged ?? true.
            bool doRedoGeometries = m_nameChanged.HasValue ? (m_nameChanged.Value && m_nameChanged.HasValue) : true;
            
            string name = ConnectorUserName;
            FormattedText nameText = GetConnectorNameText(name);

            // A minimum width of 30 keeps a box for short or empty names.
            double textWidth = Math.Max(nameText.Width, 30);
            double textHeight = nameText.Height;

            if (doRedoGeometries)
                CreateGeometries(textWidth, textHeight);

            using (DrawingContext context = RenderOpen())
            {
                context.DrawGeometry(InwardFacingOutputFillBrush, InwardFacingConnectorOutlinePen, m_outlineGeometry);
                // The text sits inside the box, half a margin in from its left edge, centred
                // vertically.
                context.DrawText(nameText, new Point(m_rectLeft + s_textHorizontalMargin / 2, m_centreY - nameText.Height / 2));
            }

            if (doRedoGeometries)
            {
                OnSizeChanged();
                // x = 0 is the leftmost point of the circle, at the box's vertical centre.
                SetConnectionBindingPoint(0, m_centreY);
            }
        }
        /// <summary>
        /// If InwardFacingConnectorRadius were 20, text 40 by 16 gives a 50 by 26 box from x 34 to
        /// 84 with top 7 and centre height 20. The circle then spans x 0 to 40, the arrow tip is at
        /// (97,20) and the text starts at (39,12).
        /// </summary>
        private void CreateGeometries(double textWidth, double textHeight)
        {
            double rectWidth = Math.Round(textWidth + s_textHorizontalMargin);
            double rectHeight = Math.Round(textHeight + s_textVerticalMargin);

            // Max(0, ...) stops a box taller than the circle's diameter from starting above the
            // visual.
            double rectTop = Math.Max(0, InwardFacingConnectorRadius - rectHeight / 2);

            // The box starts 1.7 radii in, so it overlaps the circle's right edge, at 2 radii, by
            // 0.3 radius.
            m_rectLeft = Math.Round(1.7 * InwardFacingConnectorRadius);
            m_centreY = rectTop + rectHeight / 2;

            EllipseGeometry connectorPathGeometry = new EllipseGeometry(
                new Point(InwardFacingConnectorRadius, m_centreY),
                InwardFacingConnectorRadius,
                InwardFacingConnectorRadius);
            Geometry connectorPathSelectionGeometry = Grow(connectorPathGeometry, s_selectionBoundaryMargin);

            RectangleGeometry nameGeometry = new RectangleGeometry(
                new Rect(
                    new Point(m_rectLeft, rectTop),
                    new Point(m_rectLeft + rectWidth, rectTop + rectHeight)
                ));

            PathFigure pf = new PathFigure() { IsClosed = true };
            pf.StartPoint = new Point(m_rectLeft + rectWidth, rectTop);

            var pathSegmentCollection = new PathSegmentCollection();

            pathSegmentCollection.Add(new LineSegment(new Point (m_rectLeft + rectWidth + rectHeight / 2, rectTop + rectHeight / 2), false));
            pathSegmentCollection.Add(new LineSegment(new Point (m_rectLeft + rectWidth, rectTop + rectHeight), false));

            pf.Segments = pathSegmentCollection;
            var pfc = new PathFigureCollection();
            pfc.Add(pf);

            PathGeometry pathGeometry = new PathGeometry(pfc);

            Geometry nameAndConnectorHeadGeometry = new CombinedGeometry(nameGeometry,
                pathGeometry)
            {
                GeometryCombineMode = GeometryCombineMode.Union
            };

            Geometry nameAndConnectorHeadGeometrySelection = Grow(nameAndConnectorHeadGeometry, s_selectionBoundaryMargin);

            m_outlineGeometry = new CombinedGeometry(nameAndConnectorHeadGeometry, connectorPathGeometry)
            {
                GeometryCombineMode = GeometryCombineMode.Union
            };
            m_selectionIndicatorGeometry = new CombinedGeometry(nameAndConnectorHeadGeometrySelection, connectorPathSelectionGeometry)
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
            InwardFacingOutputVisualViewModel.RelativeConnectionBindingPoint = new Point(x, y);
        }
        private string ConnectorUserName
        {
            get { return InwardFacingOutputVisualViewModel.UserName; }
        }
        private FormattedText GetConnectorNameText(string name)
        {
            return GetFormattedText(name, ConnectorNameEmSize, ConnectorNameTypeface);
        }
    }
}
