/*
 * Defines the kilowatt-hour as a sealed Energy unit with its scale factor and its hyphenated
 * default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Energies
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_KilowattHour")]
    [UnitSymbols(DefaultUnitSymbols.KilowattHour)]
    public sealed class KilowattHour : Energy
    {
        public KilowattHour() { }
        public KilowattHour(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One kilowatt-hour is 1000 W for 3600 s, that is 3.6e6 joules, so 2 kW-h corresponds
            // to 7.2e6 J.
            get { return 3.6e6; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.KilowattHour; }
        }
    }
}
