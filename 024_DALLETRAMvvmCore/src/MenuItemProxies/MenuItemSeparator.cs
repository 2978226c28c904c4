namespace DALLETRA.MvvmCore.MenuItemProxies
{
    /// <summary>
    /// Stands for a separator line.
    /// </summary>
    public sealed class MenuItemSeparator : MenuItemProxy
    {
        public MenuItemSeparator()
        {
        }
    }
}
