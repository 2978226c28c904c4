/*
 * Identity converter: both directions return the incoming value unchanged, ignoring target type,
 * parameter and culture.
 */
using System;
using System.Windows.Data;

namespace DALLETRA.ProjectEditor.Converters
{
  public class DummyConverter : IValueConverter
  {
    /// <summary>
    /// No conversion happens, so the binding target must accept the source value's own type.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter,
      System.Globalization.CultureInfo culture)
    {
      return value;
    }
    public object ConvertBack(object value, Type targetType, object parameter,
      System.Globalization.CultureInfo culture)
    {
      return value;
    }
  }
}
