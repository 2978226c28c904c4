/*
 * Defines the minute as a sealed Time unit with its scale factor and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Times
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Minute")]
    [UnitSymbols(DefaultUnitSymbols.Minute)]
    public sealed class Minute : Time
    {
        public Minute() { }
        public Minute(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One minute is 60 seconds, so 2.5 min corresponds to 150 s.
            get { return 60; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Minute; }
        }
    }
}
