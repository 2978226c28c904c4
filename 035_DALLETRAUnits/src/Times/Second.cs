/*
 * Defines the second as a sealed Time unit with factor 1 and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Times
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Second")]
    [UnitSymbols(DefaultUnitSymbols.Second)]
    public sealed class Second : Time
    {
        public Second() { }
        public Second(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 makes the second the scale that Minute, Microsecond and Day are
            // measured against.
            get { return 1.0; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Second; }
        }
    }
}
