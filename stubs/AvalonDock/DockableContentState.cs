// Stand-in for AvalonDock 1.3, written from DALLETRA's callers: where a dockable content is shown.
namespace AvalonDock
{
    public enum DockableContentState
    {
        Docked,
        Document,
        Hidden
    }
}
