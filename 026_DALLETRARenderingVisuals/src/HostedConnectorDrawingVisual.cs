using System;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    /// <summary>
    /// Represents a <see cref="DrawingVisual"/> for a hosted connector.
    /// </summary>
    class HostedConnectorDrawingVisual : SelectableDrawingVisual
    {
        /// <summary>
        /// Sets the radius of the selection indicator, which is also the connector 
        /// space.
        /// </summary>
        public static readonly double ConnectorSpaceRadius;
        /// <summary>
        /// Sets the radius of the actual connector icon.
        /// </summary>
        public static readonly double ConnectorRadius;
        /// <summary>
        /// Sets the stroke thickness of the outline pen.
        /// </summary>
        public static readonly double ConnectorStrokeThickness;

        /// <summary>
        /// Indicates the base size of the text.
        /// </summary>
        public static readonly double ConnectorNameEmSize;

        /// <summary>
        /// Indicates the base typeface of the text.
        /// </summary>
        public static readonly Typeface ConnectorNameTypeface;

        /// <summary>
        /// The brush to use when filling the area within the selection indicator.  
        /// </summary>
        public static readonly Brush ConnectorSpaceBrush;
        /// <summary>
        /// The brush to use to fill the icon.
        /// </summary>
        public static readonly Brush ConnectorFillBrush;
        /// <summary>
        /// The pen to use when outlining the connector icon.
        /// </summary>
        public static readonly Pen ConnectorOutlinePen;

        /// <summary>
        /// Constructs the brushes and pens used in rendering the instances of this 
        /// class.
        /// </summary>
        static HostedConnectorDrawingVisual()
        {
            var rd = new ResourceDictionary();
            // Absolute pack URI, so not dependent on current location within app.
            rd.Source = new Uri(
                "pack://application:,,,/DALLETRA.Rendering;component/Resources/Connector.xaml",
                UriKind.RelativeOrAbsolute);

            ConnectorSpaceRadius = FindResource<double>(rd, "ConnectorSpaceRadius");
            ConnectorRadius = FindResource<double>(rd, "ConnectorRadius");
            ConnectorStrokeThickness = FindResource<double>(rd,
                 "ConnectorStrokeThickness");

            ConnectorNameEmSize = FindResource<double>(rd, "ConnectorNameEmSize");
            ConnectorNameTypeface = GetConnectorNameTypeface(rd);

            ConnectorSpaceBrush = FindResource<Brush>(rd, "ConnectorSpaceBrush");
            ConnectorSpaceBrush.Freeze();

            ConnectorFillBrush = FindResource<Brush>(rd, "ConnectorFillBrush");
            ConnectorFillBrush.Freeze();

            // The outline pen shares its thickness key with ConnectorStrokeThickness, so both come
            // from the same resource.
            ConnectorOutlinePen = CreateFrozenPen(rd, "ConnectorOutlineBrush",
                "ConnectorStrokeThickness");
        }

        private static Typeface GetConnectorNameTypeface(ResourceDictionary rd)
        {
            var family = FindResource<FontFamily>(rd, "ConnectorNameFontFamily");
            var style = FindResource<FontStyle>(rd, "ConnectorNameFontStyle");
            var weight = FindResource<FontWeight>(rd, "ConnectorNameFontWeight");
            var stretch = FindResource<FontStretch>(rd, "ConnectorNameFontStretch");

            return new Typeface(family, style, weight, stretch);
        }

        /// <summary>
        /// Initialized the class with the provided view-model driving it's display.
        /// </summary>
        /// <param name="viewModel">
        /// The view-model driving the visual.
        /// </param>
        public HostedConnectorDrawingVisual(HostedConnectorVisualViewModel viewModel)
            : base(viewModel)
        {
            // Built around the default centre (0, 0) until Centre is set. Nothing is drawn until
            // then.
            OuterGeometry = GetOuterGeometry();
        }

        System.Windows.Point m_centre;

        /// <summary>
        /// Maintains the center of the icon's geometry.
        /// </summary>
        public System.Windows.Point Centre
        {
            get { return m_centre; }
            set
            {
                m_centre = value;
                // The outer geometry and the selection geometry follow the centre, then both
                // layers are redrawn.
                OuterGeometry = GetOuterGeometry();
                Render();
            }
        }

        /// <summary>
        /// Return the geometry of the connector space around the centre.
        /// </summary>
        /// <returns>The connector space geometry.</returns>
        protected virtual Geometry GetOuterGeometry()
        {
            return new EllipseGeometry(Centre, ConnectorSpaceRadius, ConnectorSpaceRadius);
        }

        /// <summary>
        /// Return the connection "attach" point.
        /// </summary>
        /// <returns>
        /// The connection attachment point, which is on the left side of the connector
        /// icon.
        /// </returns>
        public virtual Point GetConnectionBindingPoint()
        {
            // Sits on the outer edge of the stroke: with radius 10 and thickness 2 the point is
            // (-11, 0). It is measured from (0, 0) and does not move with Centre.
            return new Point(
                -ConnectorRadius - ConnectorStrokeThickness / 2, 0);
        }

        /// <summary>
        /// Redraw with currently cached brushes, etc.
        /// </summary>
        protected void Render()
        {
            using (DrawingContext dc = this.RenderOpen())
            {
                Render(dc);
            }

            // Redraws the highlight so it matches the new outer geometry.
            RefreshSelectionIndicator();
        }

        /// <summary>
        /// Write the drawing using the given DrawingContext.
        /// </summary>
        /// <param name="dc">The DrawingContext to use.</param>
        protected virtual void Render(DrawingContext dc)
        {
            // The connector space is filled with no outline; the icon is drawn over it.
            dc.DrawGeometry(ConnectorSpaceBrush, null, OuterGeometry);
            dc.DrawEllipse(ConnectorFillBrush, ConnectorOutlinePen, Centre,
                ConnectorRadius, ConnectorRadius);
        }

        /// <summary>
        /// Return the associated user name of the connector, with any needed
        /// text-wrapping.
        /// </summary>
        public FormattedText UserName
        {
            get
            {
                var viewModel = ViewModel as HostedConnectorVisualViewModel;
                // The text is built again on every read.
                return GetFormattedText(viewModel.UserName, ConnectorNameEmSize,
                    ConnectorNameTypeface);
            }
        }

        Geometry m_outerGeometry;

        /// <summary>
        /// Return the outline geometry of the connector icon.
        /// </summary>
        public Geometry OuterGeometry
        {
            get { return m_outerGeometry; }
            private set
            {
                m_outerGeometry = value;
                // The selection outline is the connector space itself, so the two always match.
                SelectionIndicatorGeometry = value;
            }
        }
    }
}
