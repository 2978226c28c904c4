using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Times
{
    /// <summary>
    /// Represents the hour unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("h")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Hour")]
    public sealed class Hour : Time
    {
        /// <summary>
        /// Initializes a new instance of the Hour class.
        /// </summary>
        public Hour() { }

        /// <summary>
        /// Initializes a new instance of the Hour class with the given scalar value.
        /// </summary>
        /// <param name="value">The scalar value (e.g., 102 hours).</param>
        public Hour(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from seconds.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // One hour is 3600 s, so 1.5 h becomes 5400 s. The value is an integer literal,
            // widened to double on return.
            get { return 3600; }
        }

        /// <summary>
        /// Gets the symbol for the Hour unit.
        /// </summary>
        protected override string Abbreviation
        {
            // "h" is both the display symbol and the only alias in UnitSymbols.
            get { return "h"; }
        }
    }
}
