/*
 * Builds a recent-file menu header from a full path and its rank, shortening the path with
 * PathTruncater against the MaxPathCharacters limit.
 */
namespace DALLETRA.ProjectEditor.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using DALLETRA.Common;

    public sealed class RankedFullPathToMenuItemHeaderConverter : IMultiValueConverter
    {
        public RankedFullPathToMenuItemHeaderConverter()
        {
        }

        public int MaxPathCharacters
        {
            get { return m_maxPathCharacters; }
            // Negative values are ignored, and the previous limit stays (60 by default).
            set
            {
                if (value >= 0)
                {
                    m_maxPathCharacters = value;
                }
            }
        }

        public object Convert(
            object[] values,
            Type targetType,
            object parameter,
            CultureInfo culture)
        {
            // Expects values[0] to be the path string and values[1] the int rank; other types
            // throw on these casts.
            string path = (string)values[0];
            int rank = (int)values[1];
            string truncated = m_truncater.Truncate(path, MaxPathCharacters);

            // The leading underscore makes the digit a WPF access key. Example: rank 3 gives "_3 "
            // followed by the truncated path, while rank 10 gives only the path.
            if (rank <= 9)
            {
                return string.Format("_{0} {1}", rank, truncated);
            }

            return truncated;
        }

        public object[] ConvertBack(
            object value,
            Type[] targetTypes,
            object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private PathTruncater m_truncater = new PathTruncater();
        private int m_maxPathCharacters = 60;
    }
}
