using System;
using System.Linq;
using System.Text;

namespace DALLETRA.Units
{
    /// <summary>
    /// Provides routines and constants that are useful when dealing
    /// with unit symbols, or using extended characters.
    /// </summary>
    public static class Symbols
    {
        #region Unicode Members

        /// <summary>
        /// Greek lowercase 'U' or micro sign
        /// </summary>
        public const string Micro = "µ";

        /// <summary>
        /// Degree/temperature sign
        /// </summary>
        public const string Degree = "°";

        /// <summary>
        /// Greek uppercase letter omega, the standard representation
        /// for "Ohms", the SI unit of electical resistance.
        /// </summary>
        public const string Ohm = "Ω";

        /// <summary>
        /// Superscript '-' (minus), '‒' (en dash)
        /// </summary>
        public const string SuperscriptMinus = "⁻";

        /// <summary>
        /// Infinity symbol
        /// </summary>
        public const string Infinity = "∞";

        /// <summary>
        /// Superscript 1
        /// </summary>
        public const string Superscript1 = "¹";

        /// <summary>
        /// Superscript 2
        /// </summary>
        public const string Superscript2 = "²";

        /// <summary>
        /// Superscript 3
        /// </summary>
        public const string Superscript3 = "³";

        /// <summary>
        /// Superscripts for 0 through 9
        /// </summary>
        private static readonly string[] s_superscriptDigits = new[]{"⁰", "¹", "²", "³", "⁴", "⁵", "⁶", "⁷", "⁸", "⁹"};
        #endregion

        /// <summary>
        /// Get the Unicode character for the Superscript representation of
        /// the digits 0-9.
        /// </summary>
        /// <param name="num">Digit to superscript</param>
        /// <returns></returns>
        public static string GetNumberSuperscript(int num)
        {
            StringBuilder builder = new StringBuilder();

            // Negative input is written with a superscript minus first and the digits after it,
            // e.g. -2 gives "⁻²" and 10 gives "¹⁰".
            string value = num.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (num < 0)
            {
                builder.Append(SuperscriptMinus);
                // Only the sign is removed here; each remaining character is a decimal digit that
                // indexes the superscript table.
                value = value.TrimStart('-');
            }

            foreach (char ch in value)
            {
                // Convert.ToInt32 on a single digit character gives 0 to 9, the valid index range
                // of the table.
                builder.Append(
                    s_superscriptDigits[Convert.ToInt32(ch.ToString())]);
            }
            return builder.ToString();
        }
    }
}
