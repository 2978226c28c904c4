/*
 * Defines the milliwatt as a sealed Power unit with its scale factor and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Powers
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Milliwatt")]
    [UnitSymbols(DefaultUnitSymbols.Milliwatt)]
    public sealed class Milliwatt : Power
    {
        public Milliwatt() { }
        public Milliwatt(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One milliwatt is 1e-3 watt, so 250 mW corresponds to 0.25 W.
            get { return 1e-3; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Milliwatt; }
        }
    }
}
