/*
 * Defines the picofarad as a sealed Capacitance unit with its scale factor and its shared default
 * symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Capacitances
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Picofarad")]
    [UnitSymbols(DefaultUnitSymbols.Picofarad)]
    public sealed class Picofarad : Capacitance
    {
        public Picofarad() { }
        public Picofarad(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One picofarad is 1e-12 farad, a thousandth of the nanofarad factor, so 22 pF
            // corresponds to 2.2e-11 F.
            get { return 1e-12; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Picofarad; }
        }
    }
}
