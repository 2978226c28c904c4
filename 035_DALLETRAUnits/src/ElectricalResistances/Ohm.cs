/*
 * Defines the ohm as the ElectricalResistance unit with factor 1, against which Kilohm and Megohm
 * are scaled.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectricalResistances
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Ohm")]
    [UnitSymbols("Ω")]
    public sealed class Ohm : ElectricalResistance
    {
        public Ohm() { }
        public Ohm(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            get { return 1.0; }
        }

        protected override string Abbreviation
        {
            get { return "Ω"; }
        }
    }
}
