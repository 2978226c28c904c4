/*
 * Defines the kilohm as a sealed ElectricalResistance unit with its scale factor and its default
 * symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectricalResistances
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Kilohm")]
    [UnitSymbols(DefaultUnitSymbols.Kilohm)]
    public sealed class Kilohm : ElectricalResistance
    {
        public Kilohm() { }
        public Kilohm(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One kilohm is 1000 ohms, so 4.7 kΩ corresponds to 4700 Ω, where Ohm uses factor 1.
            get { return 1e3; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Kilohm; }
        }
    }
}
