namespace DALLETRA.MvvmCore.MenuItemProxies
{
    /// <summary>
    /// A menu described without WPF objects, so view models can build it; converters turn it into
    /// menu items in the view.
    /// </summary>
    public abstract class MenuItemProxy
    {
        protected MenuItemProxy()
        {
        }
    }
}
