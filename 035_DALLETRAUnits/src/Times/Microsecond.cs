/*
 * Defines two sealed Time units, the microsecond and the day, each with its factor and symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Times
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Microsecond")]
    [UnitSymbols(DefaultUnitSymbols.Microsecond, "us")]
    public sealed class Microsecond : Time
    {
        public Microsecond() { }
        public Microsecond(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One microsecond is 1e-6 second, so 250 µs corresponds to 2.5e-4 s.
            get { return 1e-6; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Microsecond; }
        }
    }

    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Day")]
    [UnitSymbols(DefaultUnitSymbols.Day)]
    public sealed class Day : Time
    {
        public Day() { }
        public Day(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // A day is 24 × 60 × 60 = 86400 seconds, so 1.5 d corresponds to 129,600 s.
            get { return 86400; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Day; }
        }
    }
}
