using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace DALLETRA.ProjectEditor.Converters
{
    /// <summary>
    /// Used where an action is taken when the property is <see cref="bool.TrueString"/>.
    /// Override to trigger when the property is <see cref="bool.FalseString"/>.e.g. when 
    /// binding <see cref="System.Windows.Media.Animation.Timeline.Completed"/> to a flag
    /// which was originally <c>True</c>, but that is no longer true.
    /// </summary>
    [ValueConversion( typeof(System.Nullable<bool>), typeof(bool) )]
    public class NullableBoolToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Initialses a new instance of <see cref="NullableBoolToBoolConverter"/>.
        /// </summary>
        public NullableBoolToBoolConverter()
        {
            // By default true maps to true; null always maps to false, whether or not Invert is
            // set.
            Invert = false;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">Nullable bool to convert to bool.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing to a nullable bool accepts null and bool; any other type throws
            // InvalidCastException.
            System.Nullable<bool> nullableBool = (System.Nullable<bool>)value;

            // With Invert, false gives true, while true and null give false.
            return !Invert
                ?(nullableBool.HasValue && nullableBool.GetValueOrDefault())
                :(nullableBool.HasValue && !nullableBool.GetValueOrDefault());
        }

        /// <summary>
        /// Not used on this converter.
        /// </summary>
        /// <param name="value">ignored.</param>
        /// <param name="targetType">ignored.</param>
        /// <param name="parameter">ignored.</param>
        /// <param name="culture">ignored.</param>
        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws if the target pushes null or a non-bool value back.
            bool val = (bool)value;
            // Null can never be produced, so a null source does not survive a round trip.
            return Invert ? !val : val;
        }

        /// <summary>
        /// Gets or sets a value indicating whether to invert value-returned from the once converted value.
        /// e.g. TrueTrue, and invert is true, will return false.
        /// Default value is false.
        /// </summary>
        public bool Invert { get; set; }
    }
}
