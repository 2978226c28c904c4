using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DALLETRA.WpfCommon;

namespace DALLETRA.CustomControlLibrary
{
    /// <summary>
    /// Acts as a container for a single visual element, adorned by a gridline overlay that can
    /// be toggled on and off.
    /// </summary>
    public class GridlinedPanel : Control
    {
        /// <summary>
        /// Identifies the <see cref="Panel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty PanelProperty;

        /// <summary>
        /// Identifies the <see cref="ZoomFactor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty;

        /// <summary>
        /// Identifies the <see cref="MaximumSpacing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumSpacingProperty;

        /// <summary>
        /// Identifies the <see cref="MaximumDensity"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MaximumDensityProperty;

        /// <summary>
        /// Identifies the <see cref="GridSize"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey GridSizeKey;
        /// <summary>
        /// Public identifier of the read-only property; only this class can set it, through
        /// GridSizeKey.
        /// </summary>
        public static readonly DependencyProperty GridSizeProperty;

        /// <summary>
        /// Identifies the <see cref="CellRect"/> dependency property.
        /// </summary>
        private static readonly DependencyPropertyKey CellRectKey;
        /// <summary>
        /// Set only inside the class, through CellRectKey.
        /// </summary>
        public static readonly DependencyProperty CellRectProperty;

        /// <summary>
        /// Identifies the <see cref="ShowGrid"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowGridProperty;

        /// <summary>
        /// Identifies the <see cref="GridLineBrush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridLineBrushProperty;

        /// <summary>
        /// Identifies the <see cref="GridLineWeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GridLineWeightProperty;

        /// <summary>
        /// Initializes the static members of the <see cref="GridlinedPanel"/> class.
        /// </summary>
        static GridlinedPanel()
        {
            // Has no callbacks, so changing Panel affects neither the grid nor the zoom.
            PanelProperty =
                DependencyProperty.Register(
                    "Panel",
                    typeof(Panel),
                    typeof(GridlinedPanel),
                    new PropertyMetadata(null, null, null));
            // Defaults to 1, which means no scaling. ValidateZoomFactor rejects anything not above
            // zero. Each change rescales the content and recomputes the grid size.
            ZoomFactorProperty =
                DependencyProperty.Register(
                    "ZoomFactor",
                    typeof(double),
                    typeof(GridlinedPanel),
                    new PropertyMetadata(1.0, OnZoomFactorChanged),
                    ValidateZoomFactor);
            // In millimetres, default 20. Together with MaximumDensity it sets the range the grid
            // spacing is kept within.
            MaximumSpacingProperty =
                DependencyProperty.Register(
                    "MaximumSpacing",
                    typeof(double),
                    typeof(GridlinedPanel),
                    new PropertyMetadata(20.0, OnGranularityChanged),
                    ValidateMaximumSpacing);
            // Defaults to 2. It is the base of the logarithm in UpdateGridSize, so it must be at
            // least 2.
            MaximumDensityProperty =
                DependencyProperty.Register(
                    "MaximumDensity",
                    typeof(int),
                    typeof(GridlinedPanel),
                    new PropertyMetadata(2, OnGranularityChanged),
                    ValidateMaximumDensity);

            // These have no metadata, so GridSize and CellRect stay zero until UpdateGridSize
            // first runs, at the latest in OnApplyTemplate.
            GridSizeKey =
                DependencyProperty.RegisterReadOnly(
                    "GridSize",
                    typeof(double),
                    typeof(GridlinedPanel),
                    null);
            GridSizeProperty = GridSizeKey.DependencyProperty;

            CellRectKey =
                DependencyProperty.RegisterReadOnly(
                    "CellRect",
                    typeof(Rect),
                    typeof(GridlinedPanel),
                    null);
            CellRectProperty = CellRectKey.DependencyProperty;

            ShowGridProperty =
                DependencyProperty.Register(
                    "ShowGrid",
                    typeof(bool),
                    typeof(GridlinedPanel),
                    new PropertyMetadata(true));
            // This one brush object is the default for every instance that does not set its own.
            GridLineBrushProperty =
                DependencyProperty.Register(
                    "GridLineBrush",
                    typeof(Brush),
                    typeof(GridlinedPanel),
                    new PropertyMetadata(new SolidColorBrush(new Color() { A = 0xff, R = 0xcc, G = 0xcc, B = 0xff })));
            GridLineWeightProperty =
                DependencyProperty.Register(
                    "GridLineWeight",
                    typeof(double),
                    typeof(GridlinedPanel),
                    new PropertyMetadata(1.0),
                    ValidateGridLineWeight);



            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(GridlinedPanel),
                new FrameworkPropertyMetadata(typeof(GridlinedPanel)));
        }

        /// <summary>
        /// Determines whether a value for the <see cref="ZoomFactor"/> dependency property is valid.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>
        /// <see langword="true"/> if the value is valid; otherwise, <see langword="false"/>.
        /// </returns>
        private static bool ValidateZoomFactor(object value)
        {
            double zoomFactor = (double)value;
            // NaN compares false here, so it is rejected along with zero and negative values.
            return zoomFactor > 0;
        }

        /// <summary>
        /// Called when the value of the <see cref="ZoomFactor"/> dependency property has changed.
        /// </summary>
        /// <param name="d">The object on which the property was set.</param>
        /// <param name="args">The event arguments describing the property change.</param>
        private static void OnZoomFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            GridlinedPanel panel = (GridlinedPanel)d;
            panel.UpdateScaleTransform();
            panel.UpdateGridSize();
        }

        /// <summary>
        /// Determines whether a value for the <see cref="MaximumSpacing"/> dependency property is valid.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>
        /// <see langword="true"/> if the value is valid; otherwise, <see langword="false"/>.
        /// </returns>
        private static bool ValidateMaximumSpacing(object value)
        {
            double maximumSpacing = (double)value;
            return maximumSpacing > 0;
        }

        /// <summary>
        /// Called when the value of the <see cref="MaximumSpacing"/> or <see cref="MaximumDensity"/>
        /// dependency properties have changed.
        /// </summary>
        /// <param name="d">The object on which the property was set.</param>
        /// <param name="args">The event arguments describing the property change.</param>
        private static void OnGranularityChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            GridlinedPanel panel = (GridlinedPanel)d;
            // The default spacing must be recomputed first, because UpdateGridSize reads it.
            panel.UpdateDefaultSpacing();
            panel.UpdateGridSize();
        }

        /// <summary>
        /// Determines whether a value for the <see cref="MaximumDensity"/> dependency property is valid.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>
        /// <see langword="true"/> if the value is valid; otherwise, <see langword="false"/>.
        /// </returns>
        private static bool ValidateMaximumDensity(object value)
        {
            int maximumDensity = (int)value;
            // Math.Log(1) is 0, so a density of 1 would divide by zero when UpdateGridSize finds
            // the power.
            return maximumDensity >= 2;
        }

        /// <summary>
        /// Determines whether a value for the grid line weight dependency property is valid.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>
        /// <see langword="true"/> if the value is valid; otherwise, <see langword="false"/>.
        /// </returns>
        private static bool ValidateGridLineWeight(object value)
        {
            double gridLineWeight = (double)value;
            return gridLineWeight > 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridlinedPanel"/> class.
        /// </summary>
        public GridlinedPanel()
            : base()
        {
            // Changed callbacks do not fire for default values, so the default spacing is computed
            // here. Without this it would stay 0 until MaximumSpacing or MaximumDensity changed.
            // The transform exists before the template, so zoom changes made earlier are kept.
            ScaleTransform = new ScaleTransform(1.0, 1.0);
            UpdateDefaultSpacing();
        }

        /// <summary>
        /// Builds the visual tree for the <see cref="GridlinedPanel"/> control 
        /// when a new template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // For the same reason, the grid size is first computed here: default values never
            // raise a change.
            UpdateGridSize();

            // This is a LayoutTransform, not a RenderTransform, so layout and any scrolling see
            // the zoomed size. The template must supply a Border named PART_Content, or this line
            // throws.
            ContentPresenter.LayoutTransform = ScaleTransform;
        }

        /// <summary>
        /// Gets the scale transform.
        /// </summary>
        private ScaleTransform ScaleTransform
        {
            get; set;
        }

        // core visual tree parts
        internal Border ContentPresenter
        {
            // A direct cast, so a PART_Content that is not a Border throws rather than yielding
            // null.
            get { return (Border)GetTemplateChild("PART_Content"); }
        }

        /// <summary>
        /// Updates the scale transform.
        /// </summary>
        private void UpdateScaleTransform()
        {
            ScaleTransform scaleTransform = this.ScaleTransform;
            double zoomFactor = this.ZoomFactor;
            scaleTransform.ScaleX = zoomFactor;
            scaleTransform.ScaleY = zoomFactor;
        }

        /// <summary>
        /// Gets or sets the panel associated with the gridline overlay.  This is a dependency property.
        /// </summary>
        public Panel Panel
        {
            get { return (Panel)GetValue(PanelProperty); }
            set { SetValue(PanelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the zoom factor for the panel.  This is a dependency
        /// property.
        /// </summary>
        public double ZoomFactor
        {
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum spacing for gridlines, in millimetres.  This is a
        /// dependency property.
        /// </summary>
        public double MaximumSpacing
        {
            get { return (double)GetValue(MaximumSpacingProperty); }
            set { SetValue(MaximumSpacingProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum density for gridlines.  This is a dependency
        /// property.
        /// </summary>
        public int MaximumDensity
        {
            get { return (int)GetValue(MaximumDensityProperty); }
            set { SetValue(MaximumDensityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the spacing between gridlines, in multiples of the canvas's
        /// unit of measurement.  This is a read-only dependency property.
        /// </summary>
        public double GridSize
        {
            get { return (double)GetValue(GridSizeProperty); }
            private set { SetValue(GridSizeKey, value); }
        }

        /// <summary>
        /// Gets the rectangle of a single grid cell, sized by the grid size.
        /// This is a read-only dependency property.
        /// </summary>
        public Rect CellRect
        {
            get { return (Rect)GetValue(CellRectProperty); }
            private set { SetValue(CellRectKey, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the gridlines should be
        /// displayed.  This is a dependency property.
        /// </summary>
        public bool ShowGrid
        {
            get { return (bool)GetValue(ShowGridProperty); }
            set { SetValue(ShowGridProperty, value); }
        }

        /// <summary>
        /// Gets or sets the colour with which gridlines are drawn.  This is a
        /// dependency property.
        /// </summary>
        public Brush GridLineBrush
        {
            get { return (Brush)GetValue(GridLineBrushProperty); }
            set { SetValue(GridLineBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the weight with which gridlines are drawn.  This is a
        /// dependency property.
        /// </summary>
        public double GridLineWeight
        {
            get { return (double)GetValue(GridLineWeightProperty); }
            set { SetValue(GridLineWeightProperty, value); }
        }

        /// <summary>
        /// Updates the default spacing for gridlines.
        /// </summary>
        private void UpdateDefaultSpacing()
        {
            // In millimetres; with the defaults, 20 / 2 = 10 mm.
            m_defaultSpacing = this.MaximumSpacing / this.MaximumDensity;
        }

        /// <summary>
        /// Updates the grid size.
        /// </summary>
        private void UpdateGridSize()
        {
            // apply zoom factor
            double spacing = m_defaultSpacing * this.ZoomFactor;

            // divide the current spacing by the maximum spacing to get the
            // product of densities if we were to try displaying the grid at
            // its current zoom factor
            double multiple = spacing / this.MaximumSpacing;

            // find nearest power to which we need to raise the maximum density
            // to get the product of densities
            int power = (int)Math.Ceiling(Math.Log(multiple) / Math.Log(this.MaximumDensity));

            // divide the current spacing by the resulting power in order to get
            // the actual grid size that we'll use
            spacing /= Math.Pow(this.MaximumDensity, power);

            // The zoomed spacing is divided by a power of MaximumDensity so it stays above
            // MaximumSpacing / MaximumDensity and no more than MaximumSpacing. This keeps lines
            // from crowding or spreading out as the zoom changes. With the defaults at zoom 3: 10
            // × 3 = 30, multiple 1.5, power is the ceiling of 0.58, which is 1, giving 15 mm,
            // about 56.7 px. At zoom 0.3: 3 mm, multiple 0.15, power −2, giving 12 mm. The result
            // is in device-independent pixels.
            double gridSize = spacing * s_mmToDpiFactor;
            GridSize = gridSize;
            // A square cell at the origin, one grid step on each side.
            CellRect = new Rect(0, 0, gridSize, gridSize);
        }

        /// <summary>
        /// Millimetres between lines before zoom, kept equal to MaximumSpacing / MaximumDensity.
        /// </summary>
        private double m_defaultSpacing;
        /// <summary>
        /// 96 device-independent pixels per inch divided by 25.4 mm per inch, about 3.78 px per mm.
        /// </summary>
        private static readonly double s_mmToDpiFactor = (1.0 / 25.4) * 96.0;

    }
}
