/*
 * Defines the megohm as a sealed ElectricalResistance unit with its scale factor and its default
 * symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectricalResistances
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Megohm")]
    [UnitSymbols(DefaultUnitSymbols.Megohm)]
    public sealed class Megohm : ElectricalResistance
    {
        public Megohm() { }
        public Megohm(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One megohm is 1e6 ohms, a thousand kilohms, so 2.2 MΩ corresponds to 2,200,000 Ω.
            get { return 1e6; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Megohm; }
        }
    }
}
