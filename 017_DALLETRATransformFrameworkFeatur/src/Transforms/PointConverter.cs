/*
 * Type converter between System.Windows.Point and string: strings are parsed with Point.Parse, and
 * Points are written with Point.ToString. The culture argument is not used; every other type pair
 * is passed to the base TypeConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;

namespace DALLETRA.TransformFramework.Features.Transforms
{
	[Serializable]
	public sealed class PointConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return (sourceType == typeof(string)) || base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			return (destinationType == typeof(string)) || base.CanConvertTo(context, destinationType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value == null)
				throw this.GetConvertFromException(value);

			var asString = value as string;

			if (asString != null)
			{
				// Use Point.Parse to convert from string. Ignore culture for now.
				return Point.Parse(asString);
			}

			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A null destination or a value that is not a Point goes straight to the base class.
			if (destinationType != null && value is Point)
			{
				var point = (Point)value;

				if (destinationType == typeof(string))
				{
					// Return the point as text. Ignore culture for now.
					return point.ToString();
				}
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
