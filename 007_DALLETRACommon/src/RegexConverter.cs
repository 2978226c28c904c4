using System;
using System.ComponentModel;
using System.Globalization;
using System.Text.RegularExpressions;

namespace DALLETRA.Common
{
    /// <summary>
    /// Converts a Regex to and from its pattern string.
    /// </summary>
    public class RegexConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Only string is added; every other source type is left to the base converter.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// An invalid pattern throws ArgumentException from the Regex constructor.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var pattern = value as string;
            if (pattern != null)
            {
                // The Regex is built with no options, and ToString gives back only the pattern, so
                // options on a Regex made elsewhere are lost on a round trip.
                return new Regex(pattern);
            }
            // A null or non-string value goes to the base, which throws NotSupportedException.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var regex = value as Regex;
            if (regex != null && destinationType == typeof(string))
            {
                // Regex.ToString returns the pattern string the Regex was constructed with.
                return regex.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
