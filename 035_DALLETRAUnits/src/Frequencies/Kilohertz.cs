using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Frequencies
{
    /// <summary>
    /// Represents the kilohertz unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("kHz")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Kilohertz")]
    public class Kilohertz : Frequency
    {
        /// <summary>
        /// Unlike most units, this class is not sealed, so a subclass would inherit the factor.
        /// </summary>
        public Kilohertz() { }

        public Kilohertz(double value)
            : base(value)
        {
        }

        /// <summary>
        /// This unit's conversion factor from hertz.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // One kilohertz is 1000 Hz, so 2.5 kHz becomes 2500 Hz.
            get { return 1000.0; }
        }

        /// <summary>
        /// Gets the symbol for the Kilohertz unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "kHz"; }
        }
    }
}
