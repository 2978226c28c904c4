/*
 * Abstracts a scroll viewer for tool handlers: viewport bounds, panel size, centre, settable
 * offsets and content, with change notification.
 */
using System.ComponentModel;
using System.Windows;

namespace DALLETRA.ViewModel.ToolHandlers
{
    public interface IScrollViewer : INotifyPropertyChanged
    {
        Rect ViewportBounds { get;}
        Size PanelSize {get;}
        Point Centre { get;}
        double HorizontalOffset { get; set;}
        double VerticalOffset { get; set;}
        object ScrollViewerContent { get;}
    }
}
