/*
 * Lets TypeConverter callers turn a string into a FilePath and back. The two Can methods add
 * string as the one extra type, and ConvertFrom and ConvertTo handle that case. Every other type
 * goes to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace DALLETRA.Common
{
    /// <summary>
    /// Converts a FilePath to and from its path string.
    /// </summary>
    public class FilePathConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// A string becomes a FilePath with that Path; null gives a FilePath without a path.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value == null || value is string)
            {
                return new FilePath { Path = (string)value };
            }
            // Any other source type goes to the base, which throws NotSupportedException when it
            // cannot convert it.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            var filePath = value as FilePath;
            if (filePath != null && destinationType == typeof(string))
            {
                // The text is FilePath.ToString, so a round trip through ConvertFrom gives back
                // the same Path only when ToString yields it.
                return filePath.ToString();
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
