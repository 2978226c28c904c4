using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectromotiveForces
{
    /// <summary>
    /// Represents the kilovolt unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("kV")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Kilovolt")]
    public sealed class Kilovolt : ElectromotiveForce
    {
        /// <summary>
        /// The parameterless constructor is needed by the new() constraint in Convert&lt;T&gt;.
        /// </summary>
        public Kilovolt() { }

        public Kilovolt(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from volts.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // One kilovolt is 1000 V, so 0.4 kV becomes 400 V.
            get { return 1000.0; }
        }

        /// <summary>
        /// Gets the symbol for the Kilovolt unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "kV"; }
        }
    }
}
