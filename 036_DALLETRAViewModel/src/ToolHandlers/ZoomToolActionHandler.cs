namespace DALLETRA.ViewModel.ToolHandlers
{
    using System;
    using System.Windows;
    using DALLETRA.Common;
    using DALLETRA.MvvmCore;
    using DALLETRA.MvvmCore.Contracts;
    using DALLETRA.MvvmCore.MenuItemProxies;
    using DALLETRA.ViewModel.Extensions;
    using DALLETRA.ViewModel.Reference;
    using DALLETRA.ViewModel.Services.Contracts;
    using DALLETRA.ViewModel.Visuals;

    /// <summary>
    /// Represents an action handler that performs zooming in and out of panels.
    /// </summary>
    internal class ZoomToolActionHandler : ToolActionHandler, IZoomable
    {
        /// <summary>
        /// The base context menu source.
        /// </summary>
        private static readonly ContextMenuProxy s_contextMenuSource;

        /// <summary>
        /// A flag indicating whether the left mouse button is pressed.
        /// </summary>
        private bool m_leftMouseButtonIsDown;

        /// <summary>
        /// Initializes static members of the ZoomToolActionHandler class.
        /// </summary>
        static ZoomToolActionHandler()
        {
            // Built once and shared by every instance of this handler. The menu entries appear in
            // the order they are added here.
            s_contextMenuSource = CreateBaseProxy();
            var children = s_contextMenuSource.Collection;
            children.Add(new MenuItemEntry("ZoomInMenuItem"));
            children.Add(new MenuItemEntry("ZoomOutMenuItem"));
            children.Add(new MenuItemEntry("ZoomTo100PercentMenuItem"));
            children.Add(new MenuItemEntry("ZoomToSelectedMenuItem"));
            children.Add(new MenuItemEntry("FitOnScreenMenuItem"));
        }

        /// <summary>
        /// Initializes a new instance of the ZoomToolActionHandler class.
        /// </summary>
        /// <param name="provider">The provider of tool services.</param>
        /// <param name="selectionManager">The manager that manages the selection of visual elements.</param>
        /// <param name="adder">The object to which undoable actions are added.</param>
        /// <param name="scrollViewer">Provides the ability to handle scroll operations.</param>
        /// <param name="zoomService">Allow basic zoom actions to be applied.</param>
        /// <param name="mediator">The mediator through which communication can be performed.</param>
        public ZoomToolActionHandler(
            IToolServiceProvider provider,
            IFrameworkVisualSelectionManager selectionManager,
            IUndoableActionAdder adder,
            IScrollViewer scrollViewer,
            IZoomService zoomService,
            IMediator mediator)
            : base(provider, selectionManager, adder, mediator)
        {
            ArgumentValidator.CheckForNullReference(scrollViewer, "scrollViewer");
            ArgumentValidator.CheckForNullReference(zoomService, "zoomService");

            ScrollViewer = scrollViewer;
            ZoomService = zoomService;
        }

        /// <summary>
        /// Gets an object that provides the ability to handle scroll operations.
        /// </summary>
        public IScrollViewer ScrollViewer { get; private set; }

        /// <summary>
        /// Gets a zoom service that allows basic zoom actions to be applied.
        /// </summary>
        public IZoomService ZoomService { get; private set; }

        /// <summary>
        /// Communicates with the mediator via appropriate message channels to
        /// acquire action handlers.
        /// </summary>
        /// <param name="registrar">A mediator message registrar via which registrations are made.</param>
        protected override void AcquireMediatorMessageHandlerInfo(MediatorRegistrar registrar)
        {
            // Ensure base operations are performed
            base.AcquireMediatorMessageHandlerInfo(registrar);

            // Register handlers
            registrar.Add<EventInfoBase>("Tool_Zoom_PreviewScrollWheel", PerformScrollWheelZoom);
            // The right button only swaps in the zoom context menu. The left button has separate
            // zoom-in and zoom-out messages, while the mouse-move handler serves both.
            registrar.Add<EventInfoBase>("Tool_Zoom_PreviewMouseRightButtonDown", StartRightButtonZoomOperation);
            registrar.Add<EventInfoBase>("Tool_ZoomIn_PreviewMouseLeftButtonDown", StartZoomIn);
            registrar.Add<EventInfoBase>("Tool_ZoomOut_PreviewMouseLeftButtonDown", StartZoomOut);
            registrar.Add<EventInfoBase>("Tool_Zoom_PreviewMouseMove", ExpandZoomRectangle);
            registrar.Add<EventInfoBase>("Tool_ZoomIn_PreviewMouseLeftButtonUp", ZoomInToPointOrArea);
            registrar.Add<EventInfoBase>("Tool_ZoomOut_PreviewMouseLeftButtonUp", ZoomOutToPointOrArea);
        }

        /// <summary>
        /// Resets (parts of) this action handler so that it's abilities are correct.
        /// </summary>
        protected override void ResetInternal()
        {
            // Start over
            m_leftMouseButtonIsDown = false;
        }

        /// <summary>
        /// Performs a zoom operation when the mouse wheel is scrolled.
        /// </summary>
        /// <param name="info">Message information which specifies the event.</param>
        protected virtual void PerformScrollWheelZoom(EventInfoBase info)
        {
            // Ensure the event relates to the provider
            if (!EventInfoRelatesToProvider(info))
            {
                return;
            }

            // Determine the wheel info
            var wheelInfo = info as MouseWheelEventInfo;

            // Perform the zoom about point
            ZoomAboutPoint(wheelInfo.Position, wheelInfo.Delta, false);
        }

        /// <summary>
        /// Starts right-button-zooming the panel when the right mouse button is pressed.
        /// </summary>
        /// <param name="info">Message information which specifies the event.</param>
        protected virtual void StartRightButtonZoomOperation(EventInfoBase info)
        {
            // Ensure the event relates to the provider
            if (!EventInfoRelatesToProvider(info))
            {
                return;
            }

            // Set the context menu source
            Provider.ContextMenuSource = s_contextMenuSource;
        }

        /// <summary>
        /// Starts zooming the panel in when the left mouse button is pressed.
        /// </summary>
        /// <param name="info">Message information which specifies the event.</param>
        protected virtual void StartZoomIn(EventInfoBase info)
        {
            // Ensure the event relates to the current provider
            if (!EventInfoRelatesToProvider(info))
            {
                // Only records the press. The zoom rectangle grows in ExpandZoomRectangle while
                // this flag is set, and Reset clears it after the button is released.
                return;
            }

            // Hold that thought
            m_leftMouseButtonIsDown = true;
        }

        /// <summary>
        /// Starts zooming the panel out when the left mouse button is pressed.
        /// </summary>
        /// <param name="info">Message information which specifies the event.</param>
        protected virtual void StartZoomOut(EventInfoBase info)
        {
            // Ensure the event relates to the current provider
            if (!EventInfoRelatesToProvider(info))
            {
                return;
            }

            // Hold that thought
            m_leftMouseButtonIsDown = true;
        }

        /// <summary>
        /// Expands the zoom rectangle whilst the mouse is being dragged whilst the left mouse button is down.
        /// </summary>
        /// <param name="info">Message information which specifies the event.</param>
        protected virtual void ExpandZoomRectangle(EventInfoBase info)
        {
            // Ensure the event relates to the current provider
            if (!EventInfoRelatesToProvider(info))
            {
                return;
            }

            // Ensure the mouse button is down
            if (m_leftMouseButtonIsDown)
            {
                // Get the zoom rectangle in render panel coordinate space
                Point position = GetPanelPoint(info);

                // Process the selection rectangle
                ProcessSelectionRectangle(position);
            }
        }

        /// <summary>
        /// Zooms the panel in to a point, or an area indicated by a rectangle.
        /// </summary>
        /// <param name="info">Message information which specifies the event.</param>
        protected virtual void ZoomInToPointOrArea(EventInfoBase info)
        {
            // Zoom it
            ZoomToPointOrArea(info as MouseButtonEventInfo, true);

            // Reset
            Reset();
        }

        /// <summary>
        /// Zooms the panel out to a point, or an area indicated by a rectangle.
        /// </summary>
        /// <param name="info">Message information which specifies the event.</param>
        protected virtual void ZoomOutToPointOrArea(EventInfoBase info)
        {
            // Zoom it
            ZoomToPointOrArea(info as MouseButtonEventInfo, false);

            // Reset
            Reset();
        }

        /// <summary>
        /// Zooms the panel in or out to a point, or an area indicated by a rectangle
        /// depending on the current state.
        /// </summary>
        /// <param name="info">Message information which specifies the event.</param>
        /// <param name="zoomIn">Indicates whether to zoom-in.</param>
        private void ZoomToPointOrArea(MouseButtonEventInfo info, bool zoomIn)
        {
            // Ensure the event relates to the current provider
            if (!EventInfoRelatesToProvider(info))
            {
                // Callers run Reset even when this returns early for an event from another
                // provider.
                return;
            }

            // Is there a rectangle to zoom into?
            var zoomRectangle = Provider.SelectionRectangle;
            // A dragged rectangle takes priority over a plain click. With a rectangle, zoom-out
            // uses the inverse of the fit ratio.
            if (zoomRectangle != null)
            {
                // Zoom it in or out
                var zoomArea = Provider.GetScrollViewerRect(zoomRectangle.Area);
                ZoomToArea(zoomArea, !zoomIn);
            }
            else if (Provider.PointIsWithinViewport(info.Position))
            {
                // Get the next zoom factor
                double zoomFactor = GetNextZoomFactor(ZoomFactor, zoomIn);
                // A click outside the viewport does nothing. A click inside steps to the next
                // fixed factor and passes it as an absolute value.
                ZoomAboutPoint(info.Position, zoomFactor, true);
            }
        }

        /// <summary>
        /// Zooms so that the given area fills the viewport, or out by the inverse ratio.
        /// </summary>
        /// <param name="zoomArea">The area to zoom to.</param>
        /// <param name="zoomOut">Indicates whether to perform a zoom-out operation.</param>
        private void ZoomToArea(Rect zoomArea, bool zoomOut)
        {
            // Determine the horizontal and vertical ratios to fit the rect
            double horizontalRatio = ScrollViewer.ViewportBounds.Width / zoomArea.Width;
            // The smaller ratio makes the area fit in both directions. For example, an 800x600
            // viewport and a 400x200 area give ratios of 2 and 3, so the scale is 2. Zooming out
            // uses 0.5 instead.
            double verticalRatio = ScrollViewer.ViewportBounds.Height / zoomArea.Height;

            // Determine the smaller of the two ratios
            double scaleFactor = horizontalRatio < verticalRatio ? horizontalRatio : verticalRatio;

            // Zoom it out?
            if (zoomOut)
            {
                // Invert it
                scaleFactor = 1.0 / scaleFactor;
            }

            // Get the centre of the zoom area
            Point zoomPoint = zoomArea.GetCentre();

            // Zoom to this point
            ZoomToPoint(zoomPoint, scaleFactor);
        }

        /// <summary>
        /// Zooms to location.
        /// </summary>
        /// <param name="point">The point.</param>
        /// <param name="scaleFactor">The scale factor.</param>
        private void ZoomToPoint(Point point, double scaleFactor)
        {
            // The point is divided by the current factor to get unzoomed coordinates, then
            // multiplied by the target factor.
            double currentZoomFactor = ZoomFactor;

            // Normalize the point
            point.X = point.X / currentZoomFactor;
            point.Y = point.Y / currentZoomFactor;

            // Determine the target zoom factor (coerced)
            currentZoomFactor *= scaleFactor;
            // Coercion may clamp the target factor. The scale factor is therefore recomputed from
            // the coerced value, so scrolling matches the zoom that is actually applied.
            ZoomService.CoerceZoomFactor(ref currentZoomFactor);

            // Denormalize point
            point.X = point.X * currentZoomFactor;
            point.Y = point.Y * currentZoomFactor;

            // Coerce scale factor
            scaleFactor = currentZoomFactor / ZoomFactor;

            // Determine the scroll positions required to center the point
            double extent, offset, centreX, targetHorizontalOffset, centreY, targetVerticalOffset;

            // Determine the requirements regarding horizontal scrolling
            extent = ScrollViewer.PanelSize.Width;
            // The maximum offset is the scaled extent minus the viewport. For example, a panel
            // 1000 wide scaled by 2 in an 800 viewport gives 1200.
            offset = (extent * scaleFactor) - ScrollViewer.ViewportBounds.Width;
            centreX = ScrollViewer.HorizontalOffset + (ScrollViewer.ViewportBounds.Width / 2);
            // The current offset is moved by the point's distance from the viewport centre. For
            // example, offset 100 and viewport 800 give a centre of 500, so a point at 700 gives a
            // target of 300.
            targetHorizontalOffset = ScrollViewer.HorizontalOffset + (point.X - centreX);
            ConstrainTargetScrollPosition(ref targetHorizontalOffset, offset);

            // Determine the requirements regarding vertical scrolling
            extent = ScrollViewer.PanelSize.Height;
            offset = (extent * scaleFactor) - ScrollViewer.ViewportBounds.Height;
            centreY = ScrollViewer.VerticalOffset + (ScrollViewer.ViewportBounds.Height / 2);
            targetVerticalOffset = ScrollViewer.VerticalOffset + (point.Y - centreY);
            ConstrainTargetScrollPosition(ref targetVerticalOffset, offset);

            // Perform zoom action
            Provider.PanAndZoom(currentZoomFactor, targetHorizontalOffset, targetVerticalOffset);
        }

        /// <summary>
        /// Constrains a target scroll position to ensure it remains with
        /// acceptable limits.
        /// </summary>
        /// <param name="target">The target variable.</param>
        /// <param name="max">The maximum allowed value of the target.</param>
        private void ConstrainTargetScrollPosition(ref double target, double max)
        {
            // Ensure the target is constrained
            if (target > max)
            {
                // The upper bound is tested first. When max is negative, because the scaled panel
                // is smaller than the viewport, a target above max ends up at max rather than at
                // zero.
                target = max;
            }
            else if (target < 0)
            {
                target = 0;
            }
        }

        /// <summary>
        /// Performs a zoom about the given point.
        /// </summary>
        /// <param name="point">The point to zoom about.</param>
        /// <param name="delta">The delta to zoom by.</param>
        /// <param name="isAbsolute">Indicates whether the delta is absolute.</param>
        private void ZoomAboutPoint(Point point, double delta, bool isAbsolute)
        {
            // Keeps the content under the given point at the same screen position while the zoom
            // changes.
            double currentZoomFactor = ZoomFactor;

            // Determine the normalized location of the point
            double normalizedX = (ScrollViewer.HorizontalOffset + point.X) / currentZoomFactor;
            double normalizedY = (ScrollViewer.VerticalOffset + point.Y) / currentZoomFactor;

            // Determine the target zoom factor
            double targetZoomFactor = isAbsolute ? delta : currentZoomFactor * (1 + (delta / 1200));
            ZoomService.CoerceZoomFactor(ref targetZoomFactor);

            // Denormalize the point
            double denormalizedX = (normalizedX * targetZoomFactor) - point.X;
            // For example, offset 0 with the point at x=200 and factor 1 gives normalizedX 200. At
            // factor 2 the new offset is 400 - 200 = 200, so the content stays under the cursor.
            double denormalizedY = (normalizedY * targetZoomFactor) - point.Y;

            // Perform the zoom
            Provider.ZoomFactor = targetZoomFactor;
            ScrollViewer.HorizontalOffset = denormalizedX;
            ScrollViewer.VerticalOffset = denormalizedY;
        }

        /// <summary>
        /// Gets the next zoom factor for the given current zoom factor based on the zoom-in flag.
        /// </summary>
        /// <param name="currentZoomFactor">The current zoom factor to get the next zoom factor from.</param>
        /// <param name="zoomIn">Indicates whether to perform a zoom-in operation.</param>
        /// <returns>The next zoom factor, or the minimum or maximum zoom factor if there isn't one.</returns>
        private double GetNextZoomFactor(double currentZoomFactor, bool zoomIn)
        {
            // Get the set of factors
            var factors = ZoomService.ZoomFactors;

            // Get the index of the given zoom factor
            int currentFactorIndex = Array.IndexOf(factors, currentZoomFactor);

            // If the given zoom factor is not in the ZoomService.ZoomFactors, find the next closest index
            if (currentFactorIndex == -1)
            {
                // Finds the first factor above the current one. For example, with factors [0.5, 1,
                // 2] and a current factor of 1.5 the index is 2, so zoom-in gives 2 and zoom-out
                // gives 1.
                for (int i = 0; i < factors.Length; ++i)
                {
                    if (factors[i] > currentZoomFactor)
                    {
                        currentFactorIndex = i;
                        break;
                    }
                }

                // Is this the largest zoom factor?
                if (currentFactorIndex == -1)
                {
                    // The current factor is above every fixed factor. Zoom-in then gets
                    // MaximumZoomFactor, and zoom-out gets the last fixed factor.
                    currentFactorIndex = factors.Length;
                }

                // Take the closest factor in the required direction
                if (!zoomIn)
                {
                    return GetFixedZoomValue(currentFactorIndex - 1);
                }
                else
                {
                    return GetFixedZoomValue(currentFactorIndex);
                }
            }

            // Find the next index
            if (!zoomIn)
            {
                // On an exact match, step one entry either way. Stepping past either end yields
                // the minimum or maximum factor.
                return GetFixedZoomValue(currentFactorIndex - 1);
            }
            else
            {
                return GetFixedZoomValue(currentFactorIndex + 1);
            }
        }

        /// <summary>
        /// Gets the zoom factor corresponding to the index if within range, or the minimum
        /// or maximum zoom factors if outside.
        /// </summary>
        /// <param name="index">The index of a fixed zoom factor.</param>
        /// <returns>The fixed factor or minimum or maximum zoom factors for invalid indices.</returns>
        private double GetFixedZoomValue(int index)
        {
            // Is the index valid?
            if (index < 0)
            {
                // Out-of-range indexes map to the service's limits instead of throwing.
                return ZoomService.MinimumZoomFactor;
            }
            else if (index >= ZoomService.ZoomFactors.Length)
            {
                return ZoomService.MaximumZoomFactor;
            }
            else
            {
                return ZoomService.ZoomFactors[index];
            }
        }

        /// <summary>
        /// Determines whether it is possible to zoom the panel in.
        /// </summary>
        /// <returns>True if it is possible, false otherwise.</returns>
        public bool CanZoomIn()
        {
            return ZoomFactor < ZoomService.MaximumZoomFactor;
        }

        /// <summary>
        /// Zooms the panel in.
        /// </summary>
        public void ZoomIn()
        {
            double zoomFactor = GetNextZoomFactor(ZoomFactor, true);
            // Menu-driven zooms keep the viewport centre fixed.
            ZoomAboutPoint(ScrollViewer.Centre, zoomFactor, true);
        }

        /// <summary>
        /// Determines whether it is possible to zoom the panel out.
        /// </summary>
        /// <returns>True if it is possible, false otherwise.</returns>
        public bool CanZoomOut()
        {
            return ZoomFactor > ZoomService.MinimumZoomFactor;
        }

        /// <summary>
        /// Zooms the panel out.
        /// </summary>
        public void ZoomOut()
        {
            double zoomFactor = GetNextZoomFactor(ZoomFactor, false);
            ZoomAboutPoint(ScrollViewer.Centre, zoomFactor, true);
        }

        /// <summary>
        /// Zooms the panel to a given factor.
        /// </summary>
        /// <param name="zoomFactor">The factor to zoom to.</param>
        public void ZoomTo(double zoomFactor)
        {
            ZoomAboutPoint(ScrollViewer.Centre, zoomFactor, true);
        }

        /// <summary>
        /// Zooms to a given area.
        /// </summary>
        /// <param name="area">An area to zoom to.</param>
        public void ZoomTo(Rect area)
        {
            // Zoom to the given area
            InflateAndZoomToArea(area);
        }

        /// <summary>
        /// Gets the current zoom factor.
        /// </summary>
        public double ZoomFactor
        {
            get { return Provider.ZoomFactor; }
        }

        /// <summary>
        /// Performs a zoom operation to fit the panel's components on the screen.
        /// </summary>
        public void ZoomToFit()
        {
            // Get the diagram's (re-)drawable bounds
            var zoomArea = Provider.GetScrollViewerRect(Provider.TotalExtent);

            // Inflate the bounds by a small factor and zoom towards them
            InflateAndZoomToArea(zoomArea);
        }

        /// <summary>
        /// Determines whether it is possible to zoom to the selected components.
        /// </summary>
        /// <returns>True if it is possible, false otherwise.</returns>
        public bool CanZoomToSelected()
        {
            // Rect.Empty means no selection extent, which disables zoom-to-selected.
            return Provider.SelectionExtent != Rect.Empty;
        }

        /// <summary>
        /// Zooms to the viable bounds of the selected components.
        /// </summary>
        public void ZoomToSelected()
        {
            // Get the bounds of the viable diagram items
            var zoomArea = Provider.GetScrollViewerRect(Provider.SelectionExtent);

            // Inflate the bounds by a small factor and zoom towards them
            InflateAndZoomToArea(zoomArea);
        }

        /// <summary>
        /// Inflates the given bounds by a small amount and zooms to the area.
        /// </summary>
        /// <param name="bounds">The bounds of the desired area.</param>
        private void InflateAndZoomToArea(Rect bounds)
        {
            // A zero rectangle or an empty rectangle has nothing to fit. Either one would give
            // ZoomToArea infinite or meaningless ratios.
            if (bounds == default(Rect) || bounds == Rect.Empty)
            {
                return;
            }

            // Inflate the bounds by a small amount to ensure the outline is fully visible
            bounds.Inflate(bounds.Width * 0.02, bounds.Height * 0.02);

            // Zoom towards the given bounds
            ZoomToArea(bounds, false);
        }
    }
}
