/*
 * Defines the millimetre as a sealed Length unit with its scale factor and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Millimetre")]
    [UnitSymbols(DefaultUnitSymbols.Millimetre)]
    public sealed class Millimetre : Length
    {
        public Millimetre() { }
        public Millimetre(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One millimetre is 0.001 metre, so 250 mm corresponds to 0.25 m, and 304.8 mm equals
            // one foot.
            get { return 0.001; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Millimetre; }
        }
    }
}
