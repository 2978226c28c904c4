/*
 * Tells a binding whether a filter test works on string test data: the result is true only when
 * the value's type has FilterTest<,> as a generic base and the second type argument is string.
 */
namespace DALLETRA.ProjectEditor.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using DALLETRA.Extensions;
    using DALLETRA.Filters;

    [ValueConversion(typeof(FilterTest<,>), typeof(bool))]
    public class FilterTestToTestDataIsStringConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture
        )
        {
            if (value == null)
            {
                return false;
            }

            Type[] typeArguments = value.GetType().GetBaseGenericArguments(
                typeof(FilterTest<,>)
            );

            // Example: a type deriving from FilterTest<int, string> gives true and FilterTest<int,
            // double> gives false; any result other than exactly two type arguments gives false.
            return typeArguments.Length == 2 ?
                typeof(string).IsAssignableFrom(typeArguments[1]) :
                false;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            CultureInfo culture
        )
        {
            throw new NotSupportedException();
        }
    }
}
