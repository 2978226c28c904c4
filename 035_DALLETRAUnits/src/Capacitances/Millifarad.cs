using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Capacitances
{
    /// <summary>
    /// Represents the millifarad unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("mF")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Millifarad")]
    public sealed class Millifarad : Capacitance
    {
        /// <summary>
        /// The parameterless constructor is needed by the new() constraint in Convert&lt;T&gt;.
        /// </summary>
        public Millifarad() { }

        public Millifarad(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from farads.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // The factor is 0.001 F per mF, so 250 mF becomes 0.25 F.
            get { return 1.0 / 1000; }
        }

        /// <summary>
        /// Gets the symbol for the millifarad unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "mF"; }
        }
    }
}
