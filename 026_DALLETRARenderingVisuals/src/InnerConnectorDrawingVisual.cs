/*
 * Loads the shared look of inner connectors from the InnerConnector.xaml resource dictionary into
 * static frozen brushes, pens, a radius, an em-size and a typeface. It also offers a helper that
 * turns an outline geometry into a slightly enlarged, frozen selection indicator. The static
 * constructor runs once before any derived type uses these members, so every instance draws with
 * the same objects.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    abstract class InnerConnectorDrawingVisual : SizeChangingDrawingVisual
    {
        public static readonly Brush ConnectorFillBrush;
        public static readonly Brush InwardFacingInputFillBrush;
        public static readonly Brush InwardFacingOutputFillBrush;
        
        /// <summary>
        /// All three pens use the same OutlineBrush key and differ only in the stroke-thickness
        /// resource they read.
        /// </summary>
        public static readonly Pen ConnectorOutlinePen;
        public static readonly Pen InwardFacingConnectorOutlinePen;
        public static readonly double InwardFacingConnectorRadius;

        public static readonly Brush InputSymbolFillBrush;
        public static readonly Brush OutputSymbolFillBrush;
        public static readonly Brush EntrySymbolFillBrush;
        public static readonly Brush ExitSymbolFillBrush;
        public static readonly Pen SymbolOutlinePen;

        /// <summary>
        /// Indicates the base size of the text.
        /// </summary>
        public static readonly double ConnectorNameEmSize;
        /// <summary>
        /// Indicates the base typeface of the text.
        /// </summary>
        public static readonly Typeface ConnectorNameTypeface;

        static InnerConnectorDrawingVisual()
        {
            // FindResource casts the dictionary entry unchecked, so a missing key fails here:
            // unboxing null to double or calling Freeze on a null brush throws, and the type then
            // fails to initialize on first use.
            var rd = new ResourceDictionary();
            // Absolute pack URI, so not dependent on current location within app.
            rd.Source = new Uri(
                "pack://application:,,,/DALLETRA.Rendering;component/Resources/InnerConnector.xaml",
                UriKind.RelativeOrAbsolute);

            // Each brush is frozen right after lookup so the static instance can be shared by
            // every visual without change tracking; Freeze throws if a resource cannot be frozen.
            ConnectorFillBrush = FindResource<Brush>(rd, "ConnectorFillBrush");
            ConnectorFillBrush.Freeze();

            InwardFacingInputFillBrush = FindResource<Brush>(rd,
                "InwardFacingInputFillBrush");
            InwardFacingInputFillBrush.Freeze();
            InwardFacingOutputFillBrush = FindResource<Brush>(rd,
                "InwardFacingOutputFillBrush");
            InwardFacingOutputFillBrush.Freeze();

            ConnectorOutlinePen = CreateFrozenPen(rd, "OutlineBrush",
                "ConnectorStrokeThickness");

            InwardFacingConnectorOutlinePen = CreateFrozenPen(rd, "OutlineBrush",
                "InwardFacingConnectorStrokeThickness");
            InwardFacingConnectorRadius = FindResource<double>(rd,
                "InwardFacingConnectorRadius");

            InputSymbolFillBrush = FindResource<Brush>(rd, "InputSymbolFillBrush");
            InputSymbolFillBrush.Freeze();
            OutputSymbolFillBrush = FindResource<Brush>(rd, "OutputSymbolFillBrush");
            OutputSymbolFillBrush.Freeze();
            EntrySymbolFillBrush = FindResource<Brush>(rd, "EntrySymbolFillBrush");
            EntrySymbolFillBrush.Freeze();
            ExitSymbolFillBrush = FindResource<Brush>(rd, "ExitSymbolFillBrush");
            ExitSymbolFillBrush.Freeze();
            SymbolOutlinePen = CreateFrozenPen(rd, "OutlineBrush",
                "SymbolStrokeThickness");

            ConnectorNameEmSize = FindResource<double>(rd, "ConnectorNameEmSize");
            ConnectorNameTypeface = GetConnectorNameTypeface(rd);
        }

        protected static Geometry GetSelectionIndicatorGeometry(Geometry outlineGeometry)
        {
            // Cloning gives an unfrozen copy, because a shared frozen outline cannot take a new
            // Transform and must stay unchanged for its own drawing.
            outlineGeometry = outlineGeometry.Clone();
            Rect rect = outlineGeometry.Bounds;
            // Scales by 1.1 and shifts back by 5% of the width and height; for bounds
            // (0,0)-(65,50) the shift is (-3.25,-2.5), so the corners map to (-3.25,-2.5) and
            // (68.25,52.5), growing the shape on every side.
            double scale = 1.1;
            double translateScale = (1 - scale) / 2;
            outlineGeometry.Transform = new MatrixTransform(
                scale, 0, 0, scale, 
                translateScale * rect.Width,
                translateScale * rect.Height);
            // Combining with an empty geometry bakes the transform into a new PathGeometry, frozen
            // so one instance can serve every visual of a type.
            PathGeometry pg = Geometry.Combine(outlineGeometry,
                Geometry.Empty, GeometryCombineMode.Union, null);
            pg.Freeze();
            return pg;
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
        /// Instantiate an <see cref="InnerConnectorDrawingVisual"/> for the given viewmodel.
        /// </summary>
        /// <param name="viewModel">The <see cref="InnerConnectorVisualViewModel"/>
        /// that is driving this visual.</param>
        protected InnerConnectorDrawingVisual(InnerConnectorVisualViewModel viewModel)
            : base(viewModel) { }
    }
}
