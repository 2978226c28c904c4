using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Capacitances
{
    /// <summary>
    /// Represents the farad unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("F")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Farad")]
    public sealed class Farad : Capacitance
    {
        /// <summary>
        /// Required as the TBaseUnit of Capacitance, which must satisfy new().
        /// </summary>
        public Farad() { }

        public Farad(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from farads.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 marks Farad as the base unit, so conversions into it leave values
            // unchanged.
            get { return 1.0; }
        }

        /// <summary>
        /// Gets the symbol for the farad unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "F"; }
        }
    }
}
