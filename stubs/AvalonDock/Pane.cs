// Stand-in for AvalonDock 1.3, written from DALLETRA's callers: a plain tabbed pane holding
// contents. DocumentPane receives documents shown in a DockingManager; DockablePane holds tool
// contents. Each tab's header is its content's Title.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AvalonDock
{
    public abstract class Pane : TabControl
    {
        /// <summary>
        /// Gets the docking manager this pane lies in, or null.
        /// </summary>
        public DockingManager GetManager()
        {
            return DockingManager.FindAncestor<DockingManager>(this);
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var tab = element as TabItem;
            if (tab != null && item is ManagedContent)
                tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Title") { Source = item });
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var content = SelectedItem as ManagedContent;
            if (content != null && IsKeyboardFocusWithin)
                content.Activate();
        }
    }

    public class DocumentPane : Pane
    {
    }

    public class DockablePane : Pane
    {
    }
}
