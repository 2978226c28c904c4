/*
 * One-way converter from a ContextMenuProxy to a ContextMenu. Each proxy gets one menu, which is
 * built the first time it is needed and then cached. The proxy's group tree is walked to build the
 * items. Each named entry becomes a MenuItem resource, each separator becomes a Separator, and
 * each nested group becomes a submenu. The menu's DataContext follows its placement target's
 * DataContext, and each resolved item's CommandParameter follows the menu's DataContext, so
 * commands receive the target's data. A proxy can also ask for key presses on the menu to be
 * forwarded to the target.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using DALLETRA.MvvmCore.MenuItemProxies;

namespace DALLETRA.MvvmCore.Converters
{
    [ValueConversion(typeof(ContextMenuProxy), typeof(ContextMenu))]
    public class ContextMenuProxyToContextMenuConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any value that is not a ContextMenuProxy, including null, converts to null.
            var proxy = value as ContextMenuProxy;
            if (proxy != null)
            {
                return FindOrCreateContextMenu(proxy);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding is one-way only, so converting back is not supported.
            throw new System.NotSupportedException();
        }

        private ContextMenu FindOrCreateContextMenu(ContextMenuProxy proxy)
        {
            ContextMenu cm;
            // Because of the cache, the same proxy always gets the same menu instance for as long
            // as this converter lives.
            if (!m_contextMenus.TryGetValue(proxy, out cm))
            {
                var items = new List<object>();
                cm = CreateContextMenu();
                // The proxy itself is walked as the root group.
                AddGroupItems(proxy, items, cm);
                cm.ItemsSource = items;

                m_contextMenus[proxy] = cm;

                // Key forwarding is hooked only here, so it is wired once for each cached menu.
                if (proxy.RouteKeyEventsToPlacementTarget)
                {
                    cm.PreviewKeyDown += ContextMenu_PreviewKey;
                    cm.PreviewKeyUp += ContextMenu_PreviewKey;
                }
            }
            return cm;
        }

        private void ContextMenu_PreviewKey(object sender, KeyEventArgs e)
        {
            var cm = (ContextMenu) sender;
            var element = cm.PlacementTarget;
            if (element != null)
            {
                // The same key event arguments are raised again on the target, so its handlers see
                // keys typed while the menu is open.
                element.RaiseEvent(e);
            }
        }
        
        private ContextMenu CreateContextMenu()
        {
            var cm = new ContextMenu();
            // A ContextMenu is not in its target's element tree, so its binding path starts from
            // the menu itself and reaches the target's DataContext through PlacementTarget.
            var b = new Binding("PlacementTarget.DataContext")
                    {
                        RelativeSource = RelativeSource.Self
                    };
            cm.SetBinding(FrameworkElement.DataContextProperty, b);
            return cm;
        }

        private void AddGroupItems(MenuItemGroup mig, List<object> items, ContextMenu cm)
        {
            foreach(var c in mig.Collection)
            {
                if (c is MenuItemEntry)
                {
                    // The item comes from application resources by name. It is skipped without
                    // notice if it is missing or is not a MenuItem.
                    var mi = Application.Current.TryFindResource((c as MenuItemEntry).Name) as MenuItem;
                    if (mi != null)
                    {
                        items.Add(mi);

                        var b = new Binding("DataContext")
                                {
                                    Source = cm
                                };
                        // The CommandParameter binds to the menu's DataContext, which in turn
                        // follows the placement target.
                        mi.SetBinding(MenuItem.CommandParameterProperty, b);
                    }
                }
                else if (c is MenuItemSeparator)
                {
                    items.Add(new Separator());
                }
                else if (c is MenuItemGroup)
                {
                    // The submenu's header is the group's Name. The recursion passes the same
                    // menu, so nested items bind their parameter to it too.
                    var mi = new MenuItem
                             {
                                Header = (c as MenuItemGroup).Name
                             };
                    var subItems = new List<object>();
                    AddGroupItems(c as MenuItemGroup, subItems, cm);
                    mi.ItemsSource = subItems;
                    items.Add(mi);
                }
            }
        }

        /// <summary>
        /// Entries are keyed by proxy and are never removed.
        /// </summary>
        private readonly Dictionary<ContextMenuProxy, ContextMenu> m_contextMenus = new Dictionary<ContextMenuProxy, ContextMenu>();
    }
}
