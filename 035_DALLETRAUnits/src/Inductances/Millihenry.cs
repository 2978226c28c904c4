using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Inductances
{
    /// <summary>
    /// Represents the millihenry unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("mH")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Millihenry")]
    public sealed class Millihenry : Inductance
    {
        /// <summary>
        /// Required by the new() constraint used during conversion.
        /// </summary>
        public Millihenry() { }

        public Millihenry(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from henrys.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // One millihenry is 0.001 H, so 470 mH becomes 0.47 H.
            get { return 0.001; }
        }

        /// <summary>
        /// Gets the symbol for the millihenry unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "mH"; }
        }
    }
}
