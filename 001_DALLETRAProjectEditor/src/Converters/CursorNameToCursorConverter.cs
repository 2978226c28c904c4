using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Reflection;
using System.Windows.Resources;

namespace DALLETRA.ProjectEditor.Converters
{
    /// <summary>
    /// From the name of a cursor, attempts to find and return the cursor instance.
    /// </summary>
    [ValueConversion(typeof(string), typeof(Cursor))]
    public sealed class CursorNameToCursorConverter : IValueConverter
    {
        /// <summary>
        /// The cache is static, shared by all instances and not synchronised, so it is meant for
        /// use on the UI thread only.
        /// </summary>
        private static Dictionary<string, Cursor> s_cursors = new Dictionary<string, Cursor>();

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value produced by the binding source.</param><param name="targetType">The type of the binding target property.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string cursorName = value as string;

            // Null, empty and non-string values all give the arrow cursor.
            if (cursorName == null || cursorName.Length == 0)
                return DefaultCursor;

            return GetCursor(cursorName);
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <param name="value">The value that is produced by the binding target.</param><param name="targetType">The type to convert to.</param><param name="parameter">The converter parameter to use.</param><param name="culture">The culture to use in the converter.</param>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        
        /// <summary>
        /// Gets the default cursor.
        /// </summary>
        public static Cursor DefaultCursor
        {
            get { return Cursors.Arrow; }
        }

        private static Cursor GetCursor(string cursorName)
        {
            Cursor cached;
            if (!s_cursors.TryGetValue(cursorName, out cached))
            {
                // Every name is cached after the first lookup, including names that fell back to
                // the default, so a failed load is never retried.
                cached = CreateCursor(cursorName);
                s_cursors[cursorName] = (Cursor)cached;
            }

            return cached;
        }

        private static Cursor CreateCursor(string cursorName)
        {
            // A matching static property on Cursors wins over a cursor file with the same name.
            Cursor result = GetWindowsCursor(cursorName);

            if (result == null)
            {
                try
                {
                    // The lookup is relative to the application base, for example "Grab" gives
                    // ../Cursors/Grab.cur.
                    Uri cursorUri = new Uri(string.Format("../Cursors/{0}.cur", cursorName), UriKind.Relative);
                    StreamResourceInfo sri = Application.GetResourceStream(cursorUri);
                    result = new Cursor(sri.Stream);
                }
                catch { result = DefaultCursor; }
            }

            return result;
        }

        private static Cursor GetWindowsCursor(string cursorName)
        {
            // The match is case-sensitive, and the property must be of type Cursor.
            PropertyInfo cursorProperty = typeof(Cursors).GetProperty(cursorName, typeof(Cursor));
            if (cursorProperty == null)
                return null;

            return (Cursor)cursorProperty.GetValue(null, null);
            
        }
    }
}
