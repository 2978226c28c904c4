namespace DALLETRA.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Provides several helpfull string extension methods.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Determines if the string consists only of letters and digits.
        /// </summary>
        /// <param name="value">The string to inspect.</param>
        /// <param name="allowEmpty">If false an empty string is not counted as alphanumeric.</param>
        public static bool IsAlphanumeric(this string value, bool allowEmpty = true)
        {
            if (value.Length == 0)
            {
                return allowEmpty;
            }
            return value.All(char.IsLetterOrDigit);
        }

        /// <summary>
        /// Returns the string with every whitespace character removed, e.g. " a b " gives "ab".
        /// </summary>
        public static string ExceptWhitespace(this string value)
        {
            return new string(value.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Determines if the first character of the string is a letter. An empty string gives false.
        /// </summary>
        public static bool FirstCharacterIsAlpha(this string value)
        {
            return value.Length > 0 && char.IsLetter(value[0]);
        }

        /// <summary>
        /// Returns only the letters and digits of the string, e.g. "a-1 b" gives "a1b".
        /// </summary>
        public static string ExtractAlphanumericCharacters(this string value)
        {
            return new string(value.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>
        /// Wraps a regular expression pattern so it only matches whole words.
        /// </summary>
        public static string CreateWholeWordRegexSearchString(this string pattern)
        {
            return string.Format(@"\b{0}\b", pattern);
        }

        /// <summary>
        /// Gets the number the string ends with, e.g. "Feature12" gives 12.
        /// </summary>
        /// <returns>False if the string does not end with a digit or the number is too large for an int.</returns>
        public static bool TryGetTerminatingNumber(this string value, out int number)
        {
            int start = value.Length;
            while (start > 0 && char.IsDigit(value[start - 1]))
            {
                start--;
            }
            if (start == value.Length)
            {
                number = 0;
                return false;
            }
            return int.TryParse(value.Substring(start), out number);
        }

        /// <summary>
        /// Returns the string with every occurrence of the given text removed.
        /// </summary>
        public static string Remove(this string value, string text)
        {
            return value.Replace(text, string.Empty);
        }

        /// <summary>
        /// Determines if the string contains the given text, using the given comparison.
        /// </summary>
        public static bool Contains(this string value, string text, StringComparison comparisonType)
        {
            return value.IndexOf(text, comparisonType) >= 0;
        }

        /// <summary>
        /// Determines if the sequence contains the given string, optionally ignoring case.
        /// </summary>
        public static bool Contains(this IEnumerable<string> values, string value, bool ignoreCase)
        {
            var comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            return values.Contains(value, comparer);
        }
    }
}
