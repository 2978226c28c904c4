using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    /// <summary>
    /// Represents the centimetre unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("cm")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Centimetre")]
    public sealed class Centimetre : Length
    {
        /// <summary>
        /// Required by the new() constraint used during conversion.
        /// </summary>
        public Centimetre() { }

        public Centimetre(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from metres.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // One centimetre is 0.01 m, so 32 cm becomes 0.32 m.
            get { return 0.01; }
        }

        /// <summary>
        /// Gets the symbol for the Centimetre unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "cm"; }
        }
    }
}
