using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;

namespace DALLETRA.ProjectEditor.Converters
{
    /// <summary>
    ///     Converter for a boolean to the according <see cref="ScrollBarVisibility"/> value.
    /// </summary>
    [ValueConversion(typeof(Boolean), typeof(ScrollBarVisibility))]
    public sealed class BooleanToScrollBarVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        ///     Converts a boolean into a <see cref="ScrollBarVisibility"/> value.
        /// </summary>
        /// <param name="value">Required. The boolean value to be converted.</param>
        /// <param name="targetType">Required. The target type. This can be type of any data type source that exists in your program. </param>
        /// <param name="parameter">Optional object to be used as the custom parameter.</param>
        /// <param name="culture">Optional. The culture of this conversion.</param>
        /// <returns>
        ///     If value is <c>true</c>, then <see cref="ScrollBarVisibility.Visible"/> is returned; 
        ///     otherwise, <see cref="ScrollBarVisibility.Hidden"/> is returned.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast unboxes, so value must be a boxed bool; null or any other type throws.
            return (bool)value ? ScrollBarVisibility.Visible : ScrollBarVisibility.Hidden;
        }

        /// <summary>
        ///     Converts a <see cref="ScrollBarVisibility"/> value into a boolean value.
        /// </summary>
        /// <param name="value">Required. The <see cref="ScrollBarVisibility"/> value to be converted.</param>
        /// <param name="targetType">
        ///     Required. The target type.
        ///     This can be type of any data type source that exists in your program.
        /// </param>
        /// <param name="parameter">Optional object to be used as the custom parameter.</param>
        /// <param name="culture">Optional.The culture of this conversion.</param>
        /// <returns>
        ///     If value is <see cref="ScrollBarVisibility.Visible"/>, then <c>true</c> 
        ///     is returned; in all other cases, <c>false</c> is the result of this conversion back.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Auto, Disabled and Hidden all convert back to false, so only Visible and Hidden
            // round-trip unchanged.
            return (ScrollBarVisibility)value == ScrollBarVisibility.Visible;
        }

        #endregion
    }
}
