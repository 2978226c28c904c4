using System.Windows;
using System.Windows.Controls;

using DALLETRA.MvvmCore.MenuItemProxies;
using DALLETRA.ViewModel.MenuItems;

namespace DALLETRA.ProjectEditor.Converters
{
  public sealed partial class WindowMenuItemConverter
  {
    /// <summary>
    /// A separator becomes a Separator, an entry the MenuItem resource of the application under
    /// its name; an active-document entry also hands its document to the new item's view model.
    /// </summary>
    object CreateMenuItem(MenuItemProxy proxy)
    {
      if (proxy is MenuItemSeparator)
        return new Separator();

      var entry = (MenuItemEntry)proxy;
      var mi = (MenuItem)Application.Current.FindResource(entry.Name);
      var documentEntry = entry as ActiveDocumentMenuItemEntry;
      if (documentEntry != null)
      {
        var vm = (RecentActiveDocumentMenuItemViewModel)mi.DataContext;
        vm.SetViewModel(documentEntry.ViewModel);
      }
      return mi;
    }
  }
}
