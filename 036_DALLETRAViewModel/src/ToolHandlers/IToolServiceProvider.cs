/*
 * Gives tools access to the editing surface: hit-testing under the mouse, coordinate conversion
 * between scroll viewer and panel, the selection, drag and connection overlays, mouse state,
 * feature creation, connection making, context menu and pan-and-zoom.
 */
using System.Windows;
using System.Windows.Input;
using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.ViewModel.Services.Contracts;
using DALLETRA.ViewModel.Visuals;

namespace DALLETRA.ViewModel.ToolHandlers
{
    public interface IToolServiceProvider
    {
        FrameworkVisualViewModel GetTopLevelViewModel(MouseEventArgs args);
        /// <summary>
        /// Converts a point from scroll viewer coordinates into panel coordinates.
        /// </summary>
        Point GetPanelPoint(Point scrollViewerPoint);
        Rect GetScrollViewerRect(Rect r);
        SelectionRectangleViewModel SelectionRectangle { get; set; }
        SelectionDragOutlineViewModel SelectionDragOutline {get;set;}
        ConnectionIndicatorViewModel ConnectionIndicator { get; set; }
        DraggableConnectionViewModel DraggableConnection { get; set; }
        double ZoomFactor { get;set;}
        bool LeftMouseButtonIsDown { get;set;}
        /// <summary>
        /// Get-only, unlike LeftMouseButtonIsDown, so tools read the last press point but never set
        /// it.
        /// </summary>
        Point LastMouseLeftButtonDownPanelPoint { get;}
        FrameworkVisualViewModel TopmostClickPointViewModel { get;set;}
        bool AllowNonGuaranteedTransmissionConnections { get;}
        /// <summary>
        /// name defaults to null, so the call can be made with no argument.
        /// </summary>
        void UpdateCursorName(string name = null);
        FrameworkVisualViewModel[] GetViewModels(Rect area);
        bool PointIsWithinViewport(Point scrollViewerPoint);
        void CreateAndAddFeature(System.Type featureType);
        /// <summary>
        /// Connects a plug to a socket, both from the transform framework.
        /// </summary>
        void MakeConnection(DALLETRA.TransformFramework.Server.IPlug plug, DALLETRA.TransformFramework.Server.ISocket socket);
        void PerformPostMoveActions(FrameworkVisualViewModel[] movedItems);
        ContextMenuProxy ContextMenuSource { get;set;}
        Rect TotalExtent { get; }
        Rect SelectionExtent { get; }
        Point GetGridAlignedPoint(double x, double y);
        /// <summary>
        /// Takes the target zoom factor and both target scroll offsets together in one call.
        /// </summary>
        void PanAndZoom(double targetZoomFactor, double targetHorizontalScrollOffset, double targetVerticalScrollOffset);
    }
}
