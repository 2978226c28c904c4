using System;
using System.Windows.Data;
using System.Windows.Controls;

using DALLETRA.MvvmCore.MenuItemProxies;

namespace DALLETRA.ProjectEditor.Converters
{
  [ValueConversion(typeof(MenuItemProxy[]), typeof(object[]))]
  public sealed partial class WindowMenuItemConverter : IValueConverter
  {
    // Because the composite command in the viewmodel is actually a general CompositeCommand,
    // the number of commands may be altered after the source is initialized. Therefore
    // need to convert all the commands at the time of the request rather than some time earlier
    public object Convert(object value, Type targetType, object parameter,
      System.Globalization.CultureInfo culture)
    {
      // Null input, or input that is not a MenuItemProxy array, yields null.
      MenuItemProxy[] proxies = value as MenuItemProxy[];
      if (proxies == null)
        return null;

      // Create items for sub menu
      return CreateMenuItems(proxies);
    }
    /// <summary>
    /// One-way only.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter,
      System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// The output has the same length and order as the proxies, so an empty array gives an empty
    /// array.
    /// </summary>
    object[] CreateMenuItems(MenuItemProxy[] proxies)
    {
      object[] items = new object[proxies.Length];
      for (int i = 0; i < proxies.Length; i++)
        items[i] = CreateMenuItem(proxies[i]);
      return items;
    }
  }
}
