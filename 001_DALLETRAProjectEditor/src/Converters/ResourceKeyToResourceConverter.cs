using System;
using System.Windows;
using System.Windows.Data;

namespace DALLETRA.ProjectEditor.Converters
{
  /// <summary>
  /// Gives the application resource whose key is the bound name: the column descriptors of the
  /// view models (IGridViewColumnDescriptor.CellTemplateName) name their cell templates by the
  /// keys App.xaml gives them. A null or unknown name gives null.
  /// </summary>
  public class ResourceKeyToResourceConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter,
      System.Globalization.CultureInfo culture)
    {
      return value == null ? null : Application.Current.TryFindResource(value);
    }
    public object ConvertBack(object value, Type targetType, object parameter,
      System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
