using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Areas
{
    /// <summary>
    /// Represents the square metre unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("m²", "m2")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_SquareMetre")]
    public sealed class SquareMetre : Area
    {
        /// <summary>
        /// Initializes a new instance of the SquareMetre class.
        /// </summary>
        public SquareMetre() { }

        /// <summary>
        /// Initializes a new instance of the SquareMetre class with the given scalar value.
        /// </summary>
        /// <param name="value">The scalar value (e.g., 102 square metres).</param>
        public SquareMetre(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from square metres.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 marks this as the base unit of Area, so its conversions leave values
            // unchanged.
            get { return 1.0; }
        }

        /// <summary>
        /// Gets the symbol for the SquareMetre unit.
        /// </summary>
        protected override string Abbreviation
        {
            // "m2" in the attribute is only a lookup alias; the displayed symbol is "m²".
            get { return "m²"; }
        }
    }
}
