namespace DALLETRA.MvvmCore.MenuItemProxies
{
    /// <summary>
    /// The top group of a context menu. With RouteKeyEventsToPlacementTarget, keys pressed while
    /// the menu is open are passed on to the element it was opened on.
    /// </summary>
    public class ContextMenuProxy : MenuItemGroup
    {
        public ContextMenuProxy()
            : base(null)
        {
        }

        public bool RouteKeyEventsToPlacementTarget { get; set; }
    }
}
