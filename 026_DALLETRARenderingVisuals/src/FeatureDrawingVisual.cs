/*
 * Draws a rounded feature body with a centred name and template name, plug connectors down its
 * left edge and socket connectors down its right edge, each labelled with its user name. The body
 * gets a cross when the view model is disabled, and its fill colour animates while the view model
 * is busy. Sizes, fonts, brushes and margins are read once from resource dictionaries into static
 * fields. While parented, the visual listens to its view model, to both connector collections and
 * to each connector's property changes. Those events mark a render as pending, and
 * ManageBatchRender runs it unless a batch update is under way. Render rebuilds the connectors,
 * measures and draws the body and text, shifts the whole visual so its bounds start at the origin,
 * and writes each connector's position and size back to its view model.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.Rendering.Visuals
{
    /// <summary>
    /// Provides rendering for a VehicleFeature view model.
    /// </summary>
    internal class FeatureDrawingVisual : SizeChangingDrawingVisual
    {
        #region Global definitions
        public static readonly double FeatureNameEmSize;
        public static readonly Typeface FeatureNameTypeface;
        public static readonly double FeatureTemplateNameEmSize;
        public static readonly Typeface FeatureTemplateNameTypeface;

        /// <summary>
        /// The minimum distance between the top of the editor and the start of the feature title text.
        /// </summary>
        public static readonly double FeatureTopMargin;
        /// <summary>
        /// The minimum distance between the end of the feature title text and the start of the connectors list.
        /// </summary>
        public static readonly double FeatureBottomMargin;
        
        public static readonly double ConnectorVerticalSpacing;
        public static readonly double TitleTextMargin;
        /// <summary>
        /// The distance between a horisontal side of the connector circle and the text on the same side. 
        /// </summary>
        public static readonly double ConnectorTextNearsideMargin;
        /// <summary>
        /// The minimum distance between the edge of the feature body and the text on the other side of the body.
        /// </summary>
        public static readonly double ConnectorTextFarsideMargin;
        public static readonly double FeatureCornerRadius;
        public static readonly SolidColorBrush FeatureFillBrush;
        public static readonly Pen FeatureOutlinePen;
        public static readonly double ConnectorSpaceRadius;
        public static readonly Brush DisabledIndicatorBrush;
        /// <summary>
        /// The Color to which the fill colour of a busy feature should animate.
        /// </summary>
        public static readonly Color BusyFeatureTargetColour;
        #endregion
        /// <summary>
        /// Per-instance copy of the shared fill brush, so that animating one busy feature's colour
        /// leaves the static brush and every other feature unchanged.
        /// </summary>
        private SolidColorBrush m_thisFeatureFillBrush;
        /// <summary>
        /// Names of view model properties that never cause a re-render here; they are still passed
        /// to the base handler first.
        /// </summary>
        private static readonly string[] s_ignore = { "Size", "TopLeft", "ZOrder", "IsSelected", "SelectionOutlineThickness" };
        /// <summary>
        /// Created on first use and shared by every instance; a single animation object can drive
        /// many brushes.
        /// </summary>
        private static ColorAnimation m_busyAnimation;
        private static ColorAnimation m_notBusyAnimation;
        /// <summary>
        /// Set when a change needs a re-render but may have to wait for a batch update to end.
        /// ManageBatchRender clears it just before rendering.
        /// </summary>
        private bool m_renderRequested;

        static FeatureDrawingVisual()
        {
            // All Feature.xaml values must be read before Source is pointed at Connector.xaml,
            // because the same dictionary object is reused for both files.
            var rd = new ResourceDictionary();
            rd.Source = new Uri("pack://application:,,,/DALLETRA.Rendering;component/Resources/Feature.xaml");

            FeatureNameEmSize = FindResource<double>(rd, "FeatureNameEmSize");
            FeatureNameTypeface = GetFeatureNameTypeface(rd);

            FeatureTemplateNameEmSize = FindResource<double>(rd, "FeatureTemplateNameEmSize");
            FeatureTemplateNameTypeface = GetFeatureTemplateNameTypeface(rd);

            FeatureTopMargin = FindResource<double>(rd, "FeatureTopMargin");
            FeatureBottomMargin = FindResource<double>(rd, "FeatureBottomMargin");
            ConnectorVerticalSpacing = FindResource<double>(rd, "ConnectorVerticalSpacing");
            TitleTextMargin = FindResource<double>(rd, "TitleTextMargin");
            ConnectorTextNearsideMargin = FindResource<double>(rd, "ConnectorTextNearsideMargin");
            ConnectorTextFarsideMargin = FindResource<double>(rd, "ConnectorTextFarsideMargin");
            FeatureCornerRadius = FindResource<double>(rd, "FeatureCornerRadius");
            // The cast requires the FeatureFillBrush resource to be a SolidColorBrush. Its Color
            // is also the target of the not-busy animation, and its Clone is each instance's fill.
            FeatureFillBrush = (SolidColorBrush)CreateFrozenBrush(rd, "FeatureFillBrush");
            FeatureOutlinePen = CreateFrozenPen(rd, "FeatureOutlineBrush", "FeatureStrokeThickness");
            DisabledIndicatorBrush = CreateFrozenBrush(rd, "DisabledIndicatorBrush");
            BusyFeatureTargetColour = FindResource<Color>(rd, "BusyFeatureTargetColour");

            //now load and initialise the Connector dictionary:
            rd.Source = new Uri("pack://application:,,,/DALLETRA.Rendering;component/Resources/Connector.xaml");
            ConnectorSpaceRadius = FindResource<double>(rd, "ConnectorSpaceRadius");
            
        }
        /// <summary>
        /// Builds the title typeface from four separate resources: family, style, weight and
        /// stretch. A missing or wrongly typed resource fails inside the static constructor, which
        /// makes the type unusable.
        /// </summary>
        private static Typeface GetFeatureNameTypeface(ResourceDictionary rd)
        {
            var ff = FindResource<FontFamily>(rd, "FeatureNameFontFamily");
            var style = FindResource<FontStyle>(rd, "FeatureNameFontStyle");
            var weight = FindResource<FontWeight>(rd, "FeatureNameFontWeight");
            var stretch = FindResource<FontStretch>(rd, "FeatureNameFontStretch");
            return new Typeface(ff, style, weight, stretch);
        }
        private static Typeface GetFeatureTemplateNameTypeface(ResourceDictionary rd)
        {
            var ff = FindResource<FontFamily>(rd, "FeatureTemplateNameFontFamily");
            var style = FindResource<FontStyle>(rd, "FeatureTemplateNameFontStyle");
            var weight = FindResource<FontWeight>(rd, "FeatureTemplateNameFontWeight");
            var stretch = FindResource<FontStretch>(rd, "FeatureTemplateNameFontStretch");
            return new Typeface(ff, style, weight, stretch);
        }


        /// <summary>
        /// The body child added here is reached through FeatureBody at index 1, so it must stay the
        /// second child. ClearChildren keeps it in place for that reason.
        /// </summary>
        public FeatureDrawingVisual(FeatureVisualViewModel viewModel)
            : base(viewModel)
        {
            m_thisFeatureFillBrush = FeatureFillBrush.Clone();
            Children.Add(new DrawingVisual()); // this will later contain the Drawing 'body' of the Feature
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);
            // A null parent means the visual was removed. Event handlers are detached and the
            // children are dropped so the view models do not keep driving renders of a detached
            // visual.
            if (Parent == null)
            {
                UnsubscribeFromCollections();
                UnsubscribeConnectorViewModels();
                ClearChildren();
                return;
            }
            // Subscribes to collection changes first and then to each connector that is already
            // present, so that connectors added later are handled by AmendConnectorSubscriptions.
            SubscribeToCollections();
            SubscribeConnectorViewModels();
            Render(); // render as soon as we are parented
        }

        private void SubscribeToCollections()
        {
            SubscribeToCollection(FeatureVisualViewModel.PlugVisualViewModels as INotifyCollectionChanged);
            SubscribeToCollection(FeatureVisualViewModel.SocketVisualViewModels as INotifyCollectionChanged);
        }

        /// <summary>
        /// The `as` cast in the callers yields null when a connector collection does not raise
        /// change notifications, and such a collection is then simply not watched.
        /// </summary>
        private void SubscribeToCollection(INotifyCollectionChanged incc)
        {
            if (incc == null)
                return;
            incc.CollectionChanged += ConnectorVisuals_CollectionChanged;
        }

        private void UnsubscribeFromCollections()
        {
            UnsubscribeFromCollection( FeatureVisualViewModel.PlugVisualViewModels as INotifyCollectionChanged );
            UnsubscribeFromCollection(FeatureVisualViewModel.SocketVisualViewModels as INotifyCollectionChanged);
        }

        private void UnsubscribeFromCollection(INotifyCollectionChanged incc)
        {
            if (incc == null)
                return;
            incc.CollectionChanged -= ConnectorVisuals_CollectionChanged;
        }

        /// <summary>
        /// Adding or removing connectors changes the layout, so the change is queued through the
        /// batch logic rather than rendered at once.
        /// </summary>
        void ConnectorVisuals_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            AmendConnectorSubscriptions(e);

            m_renderRequested = true;
            ManageBatchRender();
        }

        private void AmendConnectorSubscriptions(NotifyCollectionChangedEventArgs e)
        {
            // Removed items lose the property handler and added items gain it. Cast throws an
            // InvalidCastException if an item is not a HostedConnectorVisualViewModel.
            if (e.OldItems != null)
            {
                var oldViewModels = e.OldItems.Cast<HostedConnectorVisualViewModel>();
                UnsubscribeConnectorViewModels(oldViewModels);
            }
            if (e.NewItems != null)
            {
                var newViewModels = e.NewItems.Cast<HostedConnectorVisualViewModel>();
                SubscribeConnectorViewModels(newViewModels);
            }
        }

        private void SubscribeConnectorViewModels()
        {
            SubscribeConnectorViewModels( FeatureVisualViewModel.PlugVisualViewModels );
            SubscribeConnectorViewModels( FeatureVisualViewModel.SocketVisualViewModels );
        }

        private void SubscribeConnectorViewModels(System.Collections.Generic.IEnumerable<HostedConnectorVisualViewModel> viewModels)
        {
            foreach (var vm in viewModels)
            {
                vm.PropertyChanged += Connector_PropertyChanged;
            }
        }

        private void UnsubscribeConnectorViewModels()
        {
            UnsubscribeConnectorViewModels( FeatureVisualViewModel.PlugVisualViewModels );
            UnsubscribeConnectorViewModels(FeatureVisualViewModel.SocketVisualViewModels);
        }

        private void UnsubscribeConnectorViewModels(System.Collections.Generic.IEnumerable<HostedConnectorVisualViewModel> viewModels)
        {
            foreach (var vm in viewModels)
            {
                vm.PropertyChanged -= Connector_PropertyChanged;
            }
        }

        /// <summary>
        /// This handler calls Render directly, so a renamed connector is redrawn immediately even
        /// while IsBatchUpdating is true.
        /// </summary>
        void Connector_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The only ConnectorVisualViewModel property directly visible is the UserName
            if (e.PropertyName == "UserName")
                Render();
        }

        public FeatureVisualViewModel FeatureVisualViewModel
        {
            get
            {
                // Returns null when the base view model is of any other type. The members below
                // dereference it without a check.
                return ViewModel as FeatureVisualViewModel;
            }
        }

        public DrawingVisual FeatureBody
        {
            get
            {
                return Children[1] as DrawingVisual;
            }
        }

        /// <summary>
        /// The base call removes every child, the body included. The same body visual is added back
        /// so FeatureBody still finds it, and Render redraws its content.
        /// </summary>
        protected override void ClearChildren()
        {
            // make sure the feature body is not cleared along with other children
            var visual = FeatureBody;
            base.ClearChildren();
            // so add 'restore' it now - Feature body & Connectors will be repopulated on Render only
            Children.Add(visual); 
        }
        /// <summary>
        /// The base handler runs before the property is checked. Busy only starts a colour
        /// animation and needs no re-layout.
        /// </summary>
        protected override void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.ViewModel_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case ("Busy"):
                    AnimateFillColour();
                    break;
                default:
                    if( PropertyNotToBeIgnored(e.PropertyName) )
                    {
                        // A change to IsBatchUpdating requests no render of its own, but it still
                        // calls ManageBatchRender so that a render queued during the batch runs
                        // once the batch ends. For example, three name changes during a batch set
                        // the flag three times and trigger one render when IsBatchUpdating turns
                        // false.
                        if (e.PropertyName != "IsBatchUpdating")
                        {
                            m_renderRequested = true;
                        }
                        ManageBatchRender();
                    }
                    break;
            }
        }

        private bool PropertyNotToBeIgnored(string name)
        {
            return !s_ignore.Contains(name);
        }

        /// <summary>
        /// BeginAnimation replaces any animation already running on the brush's Color and starts
        /// from its current animated value, so switching state midway blends from wherever the
        /// colour has got to.
        /// </summary>
        private void AnimateFillColour()
        {
            if (FeatureVisualViewModel.Busy)
            {
                m_thisFeatureFillBrush.BeginAnimation(SolidColorBrush.ColorProperty, BusyAnimation);
            }
            else
            {
                m_thisFeatureFillBrush.BeginAnimation(SolidColorBrush.ColorProperty, NotBusyAnimation);
            }

        }

        private static ColorAnimation BusyAnimation
        {
            get
            {
                if( m_busyAnimation == null )
                {
                    m_busyAnimation = CreateBusyAnimation();
                }
                return m_busyAnimation;
            }
        }

        private static ColorAnimation CreateBusyAnimation()
        {
            // The default FillBehavior is HoldEnd, so the brush stays at the busy colour after the
            // ten seconds until the not-busy animation replaces it.
            return new ColorAnimation()
            {
                To = BusyFeatureTargetColour,
                Duration = System.TimeSpan.FromSeconds(10) // never going to be less than this if visible - let it 'fade out' when it goes back
            };
        }

        private static ColorAnimation NotBusyAnimation
        {
            get
            {
                if (m_notBusyAnimation == null)
                {
                    m_notBusyAnimation = CreateNotBusyAnimation();
                }
                return m_notBusyAnimation;
            }
        }

        private static ColorAnimation CreateNotBusyAnimation()
        {
            // FillBehavior.Stop removes the animation once it finishes, and Color falls back to
            // the clone's own base value. That value equals the target here, so the colour shows
            // no jump.
            return new ColorAnimation()
            {
                To = FeatureFillBrush.Color,
                Duration = TimeSpan.FromSeconds(0.5),
                FillBehavior = FillBehavior.Stop
            };
        }

        /// <summary>
        /// Runs a render only when one is pending and no batch update is in progress. The flag is
        /// cleared before Render so a request made during rendering is not lost.
        /// </summary>
        private void ManageBatchRender()
        {
            if (!m_renderRequested || FeatureVisualViewModel.IsBatchUpdating)
                return;
            m_renderRequested = false;
            Render();
        }

        protected virtual void Render()
        {
            // The bounds before rebuilding are kept so that OnSizeChanged fires only when the
            // rebuild actually changes them.
            Rect startBounds = SelectableBounds;
            ClearChildren(); // this removes all rendering, including Body
            // New connector visuals are created on every render from the current view model
            // collections, and the previous ones have already been removed by ClearChildren.
            PlugVisuals = CreatePlugVisuals(FeatureVisualViewModel);
            SocketVisuals = CreateSocketVisuals(FeatureVisualViewModel);
            var metadata = GetFeatureDrawingVisualMetadata(FeatureVisualViewModel, PlugVisuals, SocketVisuals);
            Point[] plugCentrePoints;
            Point[] socketCentrePoints;
            Geometry connectedRegion;
            // Everything drawn inside this block goes into the body child. The hit-test surface
            // below goes into this visual's own content.
            using (DrawingContext dc = FeatureBody.RenderOpen())
            {
                connectedRegion = DrawFeatureBody(dc, metadata, PlugVisuals, SocketVisuals, out plugCentrePoints, out socketCentrePoints);
                DrawTitleText(dc, metadata);
                DrawConnectorText(dc, metadata, plugCentrePoints, socketCentrePoints);
            }
            // Render the entire transparent surface according to the outline of the connected region:
            RenderTransparentSurface(connectedRegion);
            // 'Re-use' any connector visuals (they have maintained all their own Bindings) to create a new Feature 'view':
            AddVisualChildren(PlugVisuals);
            // Adding the connectors invalidates the selectable bounds, so the SelectableBounds
            // read below includes connectors that stick out past the body.
            AddVisualChildren(SocketVisuals);
            // Apply any required transforms so we are fully visible within the FeatureBody bounds, and update our 'position'
            Rect newBounds = SelectableBounds; // this will now be the bounds of the children visuals that comprise the feature:
            // Plugs are centred on x = 0, so newBounds.X is usually negative. Translating by (-X,
            // -Y) moves the top-left of everything drawn to (0, 0). For example, newBounds.X = -10
            // gives a shift of +10 to the right.
            var featureTransform = new TranslateTransform(-newBounds.X, -newBounds.Y);
            Transform = featureTransform;
            SetConnectorProperties(PlugVisuals, featureTransform);
            SetConnectorProperties(SocketVisuals, featureTransform);
            // Shifting the selection rectangle by the bounds' origin makes it cover exactly
            // newBounds in local coordinates, and the feature transform then brings that area to
            // (0, 0).
            SelectionIndicator.Transform = new TranslateTransform(newBounds.X, newBounds.Y);
            SelectionIndicatorGeometry = new RectangleGeometry( new Rect(0,0,newBounds.Width,newBounds.Height) );
            RefreshSelectionIndicator();
            if (newBounds != startBounds)
                OnSizeChanged();

        }

        /// <summary>
        /// Each connector's view model receives its binding point, size and top-left, all expressed
        /// in the host's shifted coordinates.
        /// </summary>
        private static void SetConnectorProperties(HostedConnectorDrawingVisual[] visuals, Transform transform)
        {
            foreach (var visual in visuals)
            {
                SetConnectorProperties(visual, transform);
            }
        }

        /// <summary>
        /// Worked example: with the connector centre at (0, 50), a binding point of (-6, 0) and a
        /// feature shift of +10 in x, the offset point is (-6, 50) and the stored
        /// RelativeConnectionBindingPoint is (4, 50).
        /// </summary>
        private static void SetConnectorProperties(HostedConnectorDrawingVisual visual, Transform transform)
        {
            // this Point is relative to the feature
            Point bindingPoint = visual.GetConnectionBindingPoint();
            // so make sure it is relative to the host's outer bounds by adding the offset of the connector centre
            bindingPoint.Offset( visual.Centre.X, visual.Centre.Y );
            // The view model must be a HostedConnectorVisualViewModel, because its properties are
            // set without a null check.
            var vm = (visual.ViewModel as HostedConnectorVisualViewModel);
            vm.RelativeConnectionBindingPoint = transform.Transform(bindingPoint);
            
            var newSize = GetVisualSize(visual);
            vm.Size = newSize;
            // We also need the bounds relative to the parent feature for friendly 'stretch to' animations
            var topLeft = new Point( visual.Centre.X - ( newSize.Width / 2 ), visual.Centre.Y - ( newSize.Height / 2 ) );
            vm.TopLeftRelativeToHost = transform.Transform(topLeft);
        }

        /// <summary>
        /// Combines the visual's own drawing with its children's to measure its full size.
        /// </summary>
        private static Size GetVisualSize(DrawingVisual visual)
        {
            Rect bounds = visual.ContentBounds;
            bounds.Union(visual.DescendantBounds);
            // An empty visual has Rect.Empty bounds, whose width and height are negative infinity.
            // Size rejects negative values, so a zero-sized rect is used instead, giving 0×0.
            if (bounds == Rect.Empty)
            {
                bounds = new Rect();
            }
            return new Size(bounds.Width, bounds.Height);
        }

        #region 'connectors as children' approach

        public HostedConnectorDrawingVisual[] PlugVisuals { get; private set; }

        public HostedConnectorDrawingVisual[] SocketVisuals { get; private set; }

        private void AddVisualChildren(HostedConnectorDrawingVisual[] visuals)
        {
            foreach (var visual in visuals)
            {
                Children.Add(visual);
            }

            InvalidateSelectableBounds();
        }

        /// <summary>
        /// The selection pen thickness is copied to every connector child so that a selected
        /// feature and its connectors show outlines of equal weight.
        /// </summary>
        protected override void UpdateSelectionIndicatorPenThickness(FrameworkVisualViewModel viewModel)
        {
            base.UpdateSelectionIndicatorPenThickness(viewModel);
            var thickness = SelectionIndicatorPen.Thickness;
            foreach (var visual in Children.OfType<HostedConnectorDrawingVisual>())
            {
                visual.SelectionIndicatorPen.Thickness = thickness;
            }
        }


        private HostedConnectorDrawingVisual[] CreatePlugVisuals(FeatureVisualViewModel viewModel)
        {
            // The array is sized from Count and filled in enumeration order. The order of the plug
            // view models therefore sets the top-to-bottom order of the plugs.
            var visuals = new HostedConnectorDrawingVisual[viewModel.PlugVisualViewModels.Count];
            int index = 0;
            double selectionThickness = SelectionIndicatorPen.Thickness;
            foreach (var plugVm in viewModel.PlugVisualViewModels)
            {
                var plugVisual = new HostedConnectorDrawingVisual(plugVm);
                plugVisual.SelectionIndicatorPen.Thickness = selectionThickness;
                visuals[index++] = plugVisual;
            }
            return visuals;
        }

        private HostedConnectorDrawingVisual[] CreateSocketVisuals(FeatureVisualViewModel viewModel)
        {
            // The array is created as SocketDrawingVisual[] and returned under the base element
            // type. Array covariance means that storing any other HostedConnectorDrawingVisual in
            // it would throw ArrayTypeMismatchException.
            var visuals = new SocketDrawingVisual[viewModel.SocketVisualViewModels.Count];
            int index = 0;
            double selectionThickness = SelectionIndicatorPen.Thickness;
            foreach (var socketVm in viewModel.SocketVisualViewModels)
            {
                var socketVisual = new SocketDrawingVisual(socketVm);
                socketVisual.SelectionIndicatorPen.Thickness = selectionThickness;
                visuals[index] = socketVisual;
                index += 1;
            }
            return visuals;
        }

        #endregion

        /// <summary>
        /// Measures everything needed for drawing. Connector maxima stay 0 when there are no
        /// connectors, and a 60×80 minimum is applied at the end.
        /// </summary>
        private FeatureDrawingVisualMetadata GetFeatureDrawingVisualMetadata(FeatureVisualViewModel viewModel, HostedConnectorDrawingVisual[] plugVisuals, HostedConnectorDrawingVisual[] socketVisuals)
        {
            var metadata = new FeatureDrawingVisualMetadata();
            metadata.FormattedFeatureName = GetFeatureNameText(viewModel.Name);
            metadata.FormattedTemplateName = GetTemplateNameText(viewModel.TemplateName);

            // Union also removes duplicate references, but it is used only to find the largest
            // connector height and width.
            var connectorVisuals = plugVisuals.Union(socketVisuals);

            if (connectorVisuals.Count() > 0)
            {
                metadata.MaxConnectorHeight = connectorVisuals.Max( v => v.OuterGeometry.Bounds.Height );
                metadata.MaxConnectorWidth = connectorVisuals.Max( v => v.OuterGeometry.Bounds.Width );
            }

            metadata.FeatureHeight = FeatureTopMargin + FeatureBottomMargin + metadata.FormattedFeatureName.Height + metadata.FormattedTemplateName.Height;
            // Height is built from the two margins plus both title heights plus the connector
            // column. For example, margins of 5+5, title heights of 15+12 and a connector column
            // of 100 give 137.
            metadata.FeatureHeight += HeightRequiredByConnectors(plugVisuals.Length, socketVisuals.Length, metadata.MaxConnectorHeight);
            
            metadata.PlugNames = plugVisuals.Select(v => v.UserName).ToArray();
            metadata.SocketNames = socketVisuals.Select(v => v.UserName).ToArray();
            System.Collections.Generic.IEnumerable<FormattedText> allConnectorTexts = metadata.PlugNames.Concat( metadata.SocketNames );
            double widestConnectorText = allConnectorTexts.Count() == 0 ? 0 : allConnectorTexts.Max(t => t.Width);
            double widestConnectorVisual = metadata.MaxConnectorWidth;
            // One label and one connector on each side must fit without overlapping. For example,
            // a widest label of 40, a widest connector of 12 and near and far margins of 4 and 10
            // give 66.
            double onePlugEitherSideWidth = widestConnectorText + widestConnectorVisual + ConnectorTextNearsideMargin + ConnectorTextFarsideMargin;
            double titleTextWidth = metadata.FormattedFeatureName.Width + (2 * TitleTextMargin);
            double templateTextWidth = metadata.FormattedTemplateName.Width + (2 * TitleTextMargin);
            // The widest of the connector row, the feature name and the template name wins; each
            // name is padded by TitleTextMargin on both sides.
            metadata.FeatureWidth = (new double[] { onePlugEitherSideWidth, titleTextWidth, templateTextWidth }).Max();
            metadata.IncludeDisabledIndicator = !viewModel.Enabled;

            EnsureMinimumDimensions(ref metadata);

            return metadata;
        }

        /// <summary>
        /// The struct is passed by ref so that raising height to 60 or width to 80 changes the
        /// caller's copy. This also keeps the width non-zero for the angle calculation in
        /// GetDisabledLineData.
        /// </summary>
        private void EnsureMinimumDimensions(ref FeatureDrawingVisualMetadata metadata)
        {
            if (metadata.FeatureHeight < s_minFeatureHeight)
            {
                metadata.FeatureHeight = s_minFeatureHeight;
            }
            if (metadata.FeatureWidth < s_minFeatureWidth)
            {
                metadata.FeatureWidth = s_minFeatureWidth; 
            }
        }

        private FormattedText GetFeatureNameText(string name)
        {
            return GetFormattedText(name, FeatureNameEmSize, FeatureNameTypeface);
        }

        private FormattedText GetTemplateNameText(string name)
        {
            return GetFormattedText(name, FeatureTemplateNameEmSize, FeatureTemplateNameTypeface);
        }
        /// <summary>
        /// With a spacing of 10 and a connector height of 20: 3 plugs and 1 socket take the first
        /// branch, giving 4×10 + 3×20 = 100. Two of each take the second, giving 3×10 + 3×20 − 5 =
        /// 85. With no connectors at all the second branch still runs and gives 10 + 20 − 5 = 25.
        /// The socket branch reserves more because sockets start half a step lower.
        /// </summary>
        private double HeightRequiredByConnectors(int plugCount, int socketCount, double maxConnectorHeight)
        {
            if (plugCount > socketCount)
                return (plugCount + 1) * ConnectorVerticalSpacing
                       + (plugCount) * maxConnectorHeight;
            else
                return (socketCount + 1) * ConnectorVerticalSpacing
                       + (socketCount + 1) * maxConnectorHeight
                       - ConnectorVerticalSpacing/2.0; // can overlap so take this amount off last incremental height
        }

        /// <summary>
        /// Draws the feature body in the specified drawing context, and returns in out parameters points to locate connnectors.
        /// <param name="context">The drawing context in which to render the feature 'body'.</param>
        /// <param name="metadata">Rendering metadata.</param>
        /// <param name="plugCentrePoints">Returns the relative connector locations for the input plugs.</param>
        /// <param name="socketCentrePoints">Returns the relative connector locations for the input sockets.</param>
        /// <returns>The complete geometry of the connected body, including connectors.</returns>
        /// </summary>
        protected virtual Geometry DrawFeatureBody(DrawingContext context, FeatureDrawingVisualMetadata metadata, HostedConnectorDrawingVisual[] plugVisuals, HostedConnectorDrawingVisual[] socketVisuals, out Point[] plugCentrePoints, out Point[] socketCentrePoints)
        {
            // The body rectangle fills (0, 0) to (FeatureWidth, FeatureHeight). Connector centres
            // lie on its left and right edges, so the connectors straddle the outline.
            var mainGeom = new RectangleGeometry( new Rect( 0, 0, metadata.FeatureWidth, metadata.FeatureHeight ), FeatureCornerRadius, FeatureCornerRadius );

            // The first plug sits below both titles, lowered by half a step. With a top margin of
            // 5, titles of 15 and 12, a spacing of 10 and a height of 20, this gives 5 + 27 + 15 =
            // 47. Later plugs follow at 77, 107 and so on.
            double plugOffsetY = FeatureTopMargin + metadata.FormattedFeatureName.Height + metadata.FormattedTemplateName.Height + ((ConnectorVerticalSpacing + metadata.MaxConnectorHeight) / 2);
            plugCentrePoints = GetConnectorCentrePoints(plugVisuals.Length, 0, plugOffsetY, metadata.MaxConnectorHeight );
            LocateVisuals( plugVisuals, plugCentrePoints );
            // Sockets start half a step lower than plugs, at 62 in the same example, so that the
            // two columns are staggered.
            double socketOffsetY = plugOffsetY + (metadata.MaxConnectorHeight + ConnectorVerticalSpacing) / 2;
            socketCentrePoints = GetConnectorCentrePoints(socketVisuals.Length, metadata.FeatureWidth, socketOffsetY, metadata.MaxConnectorHeight);
            LocateVisuals( socketVisuals, socketCentrePoints );

            // Uses the per-instance brush so that the busy colour animation shows on this body.
            context.DrawGeometry( m_thisFeatureFillBrush, FeatureOutlinePen, mainGeom );

            if (metadata.IncludeDisabledIndicator)
            {
                var lineGrp = new GeometryGroup();
                double lineLength;
                double lineAngle;
                GetDisabledLineData(metadata.FeatureWidth, metadata.FeatureHeight, out lineLength, out lineAngle);
                // The bar is as long as the body diagonal, 0.5 units thick, and centred
                // horizontally on the body's mid-line. Rotating it by plus and minus the diagonal
                // angle about the body centre lays one bar along each diagonal.
                var rect = new Rect( -(lineLength-metadata.FeatureWidth)/2, metadata.FeatureHeight/2, lineLength, 0.5);
                var geom1 = new RectangleGeometry(rect) { Transform = new RotateTransform(lineAngle, metadata.FeatureWidth / 2, metadata.FeatureHeight / 2 )};
                var geom2 = new RectangleGeometry(rect) { Transform = new RotateTransform(-lineAngle, metadata.FeatureWidth / 2, metadata.FeatureHeight / 2) };
                lineGrp.Children.Add(geom1);
                lineGrp.Children.Add(geom2);
                // Intersecting with the rounded body trims the bar ends, so the cross stays inside
                // the outline and its corners.
                var indicatorGeom = new CombinedGeometry( GeometryCombineMode.Intersect, mainGeom, lineGrp );
                context.DrawGeometry( DisabledIndicatorBrush, null, indicatorGeom );
            }
            // The body rectangle alone is returned, and Render fills exactly that area with the
            // transparent hit-test surface.
            return mainGeom;
        }

        private void GetDisabledLineData(double bodyWidth, double bodyHeight, out double length, out double angle)
        {
            // Length is the diagonal and angle is atan(height / width) in degrees. An 80×60 body
            // gives a length of 100 and about 36.87°.
            length = Math.Sqrt(Math.Pow(bodyWidth, 2) + Math.Pow(bodyHeight, 2));
            angle = s_radToDegConvFactor * (Math.Atan(bodyHeight / bodyWidth));
        }
        
        private static readonly double s_minFeatureHeight = 60;
        private static readonly double s_minFeatureWidth = 80;
        /// <summary>
        /// Equals 180 / π and converts radians to degrees.
        /// </summary>
        private static readonly double s_radToDegConvFactor = 57.29577951308232;

        /// <summary>
        /// Centres are produced from the length of the same visuals array, so both arrays have
        /// equal length and index i in one matches index i in the other.
        /// </summary>
        private void LocateVisuals(HostedConnectorDrawingVisual[] visuals, Point[] centres)
        {
            for (int i = 0; i < centres.Length; ++i)
            {
                visuals[i].Centre = centres[i];
            }
        }

        /// <summary>
        /// Calculates and returns a collection of Points that define the centre of the connector visuals relative to the feature 'body' visual.
        /// </summary>
        /// <param name="connectorCount">The number of connector visuals.</param>
        /// <param name="offsetX">The center offset between where the body begins and the first connector element begins.</param>
        /// <param name="offsetY">The center offset between where the body begins and the first connector element begins.</param>
        /// <param name="connectorHeight">The height of a connector visual.</param>
        /// <returns>A collection of Point structures defining the relative locations of connector visuals.</returns>
        protected virtual Point[] GetConnectorCentrePoints(int connectorCount, double offsetX, double offsetY, double connectorHeight)
        {
            // Each point keeps the given x and moves down by one connector height plus one
            // spacing.
            var points = new Point[connectorCount];
            for (int index = 0; index < connectorCount; ++index)
            {
                points[index] = new Point(offsetX, offsetY);
                offsetY += connectorHeight + ConnectorVerticalSpacing;
            }

            return points;
        }

        /// <summary>
        /// Draws the feature (template) title.
        /// </summary>
        /// <param name="context"></param>
        protected virtual void DrawTitleText(DrawingContext context, FeatureDrawingVisualMetadata metadata)
        {
            // Both lines are centred horizontally. The feature name starts at the top margin and
            // the template name starts directly beneath it.
            context.DrawText(metadata.FormattedFeatureName,
                             new Point((metadata.FeatureWidth - metadata.FormattedFeatureName.Width) / 2.0, FeatureTopMargin));
            context.DrawText(metadata.FormattedTemplateName,
                             new Point((metadata.FeatureWidth - metadata.FormattedTemplateName.Width) / 2.0, FeatureTopMargin + metadata.FormattedFeatureName.Height));

        }

        /// <summary>
        /// Renders the text elements that identify each connector, offsetting them from the plug visuals using the supplied metadata.
        /// </summary>
        /// <param name="context">The context in which to draw.</param>
        /// <param name="metadata">Metadata that provides the basis for connector text generation.</param>
        /// <param name="plugLocations">The positions at which plug connectors will be drawn.</param>
        /// <param name="socketLocations">The positions at which socket connector will be drawn.</param>
        protected virtual void DrawConnectorText(DrawingContext context, FeatureDrawingVisualMetadata metadata, Point[] plugLocations, Point[] socketLocations)
        {
            // Labels, locations and visuals all come from the same connector arrays within one
            // render, so their indexes line up.
            for (int i = 0; i < metadata.PlugNames.Length; ++i)
            {
                Point point = OffsetPlugTextPoint(plugLocations[i], metadata.PlugNames[i]);
                context.DrawText(metadata.PlugNames[i], point);
            }
            for (int i = 0; i < metadata.SocketNames.Length; ++i)
            {
                Point point = OffsetSocketTextPoint(socketLocations[i], metadata.SocketNames[i]);
                context.DrawText(metadata.SocketNames[i], point);
            }

        }

        private Point OffsetPlugTextPoint(Point plugCentre, FormattedText text)
        {
            // Plug labels start to the right of the plug centre, past the connector radius plus
            // the near margin, and are vertically centred on that plug.
            return new Point(plugCentre.X + ConnectorSpaceRadius + ConnectorTextNearsideMargin, plugCentre.Y - (text.Height / 2));
        }

        private Point OffsetSocketTextPoint(Point plugCentre, FormattedText text)
        {
            // Socket labels end the same distance to the left of the socket centre, so the label
            // width is subtracted to find where the text starts.
            return new Point(plugCentre.X - ConnectorSpaceRadius - ConnectorTextNearsideMargin - text.Width, plugCentre.Y - (text.Height / 2));
        }

        /// <summary>
        /// Renders a completely transparent surface for the area covered by the connected body geometry. This solves hit-testing problems.
        /// </summary>
        /// <param name="g">A complete geometry describing the connected feature body.</param>
        private void RenderTransparentSurface(Geometry g)
        {
            // RenderOpen replaces this visual's previous content on each render. A transparent
            // brush is still hit-testable in WPF, whereas a null fill is not.
            using (DrawingContext context = RenderOpen())
            {
                context.DrawGeometry(Brushes.Transparent, null, g);
            }
        }

        [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "No need to compare.")]
        protected struct FeatureDrawingVisualMetadata
        {
            public double FeatureWidth;
            public double FeatureHeight;
            public double MaxConnectorHeight;
            public double MaxConnectorWidth;
            public FormattedText FormattedFeatureName;
            public FormattedText FormattedTemplateName;
            /// <summary>
            /// Formatted connector labels, in the same order as PlugVisuals and SocketVisuals.
            /// </summary>
            public FormattedText[] PlugNames;
            public FormattedText[] SocketNames;
            public bool IncludeDisabledIndicator;
        }
    }
}
