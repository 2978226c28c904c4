/*
 * Defines the hertz as a sealed Frequency unit with factor 1 and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Frequencies
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Hertz")]
    [UnitSymbols(DefaultUnitSymbols.Hertz)]
    public sealed class Hertz : Frequency
    {
        public Hertz() { }
        public Hertz(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 makes the hertz the scale for frequency, so 50 Hz stays 50 on that
            // scale.
            get { return 1; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Hertz; }
        }
    }
}
