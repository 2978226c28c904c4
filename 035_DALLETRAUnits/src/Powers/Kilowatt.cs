/*
 * Defines the kilowatt as a sealed Power unit with its scale factor and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Powers
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Kilowatt")]
    [UnitSymbols(DefaultUnitSymbols.Kilowatt)]
    public sealed class Kilowatt : Power
    {
        public Kilowatt() { }
        public Kilowatt(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One kilowatt is 1000 watts, so 1.5 kW corresponds to 1500 W.
            get { return 1e3; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Kilowatt; }
        }
    }
}
