/*
 * Defines the degree Celsius as a Temperature unit. Its conversions use offsets as well as a scale
 * factor.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Temperatures
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_DegreeCelsius")]
    [UnitSymbols(DefaultUnitSymbols.DegreeCelsius)]
    public sealed class DegreeCelsius : Temperature
    {
        public DegreeCelsius() { }
        public DegreeCelsius(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // A Celsius degree is the same size as a kelvin, so the scale factor is 1 and only the
            // zero point differs.
            get { return 1; }
        }

        protected override double KelvinOffset
        {
            // The kelvin offset is read from Kelvin.AbsoluteZero, so this unit and Kelvin share
            // one constant rather than holding separate copies.
            get { return Kelvin.AbsoluteZero; }
        }

        protected override double FahrenheitOffset
        {
            // The Fahrenheit offset returned for this unit is zero.
            get { return 0D; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.DegreeCelsius; }
        }
    }
}
