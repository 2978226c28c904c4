using System.Collections.Generic;

namespace DALLETRA.MvvmCore.MenuItemProxies
{
    /// <summary>
    /// A submenu headed by Name, holding its items in order.
    /// </summary>
    public class MenuItemGroup : MenuItemProxy
    {
        public MenuItemGroup(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public ICollection<MenuItemProxy> Collection
        {
            get { return m_collection; }
        }

        private readonly List<MenuItemProxy> m_collection = new List<MenuItemProxy>();
    }
}
