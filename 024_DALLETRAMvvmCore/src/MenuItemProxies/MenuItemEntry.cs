namespace DALLETRA.MvvmCore.MenuItemProxies
{
    /// <summary>
    /// Stands for the MenuItem resource with the given key.
    /// </summary>
    public class MenuItemEntry : MenuItemProxy
    {
        public MenuItemEntry(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
