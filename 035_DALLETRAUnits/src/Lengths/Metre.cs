using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    /// <summary>
    /// Represents the metre unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("m")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Metre")]
    public sealed class Metre : Length
    {
        /// <summary>
        /// Required as the TBaseUnit of Length, which must satisfy new().
        /// </summary>
        public Metre() { }

        public Metre(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from metres.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 marks Metre as the base unit, so it converts to itself unchanged.
            get { return 1.0; }
        }

        /// <summary>
        /// Gets the symbol for the Metre unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "m"; }
        }
    }
}
