using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Powers
{
    /// <summary>
    /// Represents the Watt unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("W")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Watt")]
    public sealed class Watt : Power
    {
        /// <summary>
        /// Required as the TBaseUnit of Power, which must satisfy new().
        /// </summary>
        public Watt() { }

        public Watt(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from watts.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 marks Watt as the base unit of Power.
            get { return 1; }
        }

        /// <summary>
        /// Gets the symbol for the Watt unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "W"; }
        }
    }
}
