/*
 * Defines the megawatt as a sealed Power unit with its scale factor and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Powers
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Megawatt")]
    [UnitSymbols(DefaultUnitSymbols.Megawatt)]
    public sealed class Megawatt : Power
    {
        public Megawatt() { }
        public Megawatt(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One megawatt is 1e6 watts, a thousand kilowatts, so 0.5 MW corresponds to 500,000 W.
            get { return 1e6; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Megawatt; }
        }
    }
}
