// Stand-in for AvalonDock 1.3, written from DALLETRA's callers: a document shown as a tab in a
// docking manager's document pane. This stand-in docks documents only, so IsFloating stays false.
using System.Windows;

namespace AvalonDock
{
    public class DocumentContent : ManagedContent
    {
        private static readonly DependencyPropertyKey IsFloatingPropertyKey =
            DependencyProperty.RegisterReadOnly("IsFloating", typeof(bool), typeof(DocumentContent), new PropertyMetadata(false));

        public static readonly DependencyProperty IsFloatingProperty = IsFloatingPropertyKey.DependencyProperty;

        public bool IsFloating
        {
            get { return (bool)GetValue(IsFloatingProperty); }
        }

        public void Show()
        {
            Show(Manager);
        }

        public void Show(DockingManager manager)
        {
            ShowIn(manager, typeof(DocumentPane));
        }
    }
}
