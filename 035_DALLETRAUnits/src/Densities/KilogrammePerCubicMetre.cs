/*
 * Defines kilogramme per cubic metre as a Density unit with factor 1. It also lists several
 * alternative written forms of the symbol in its UnitSymbols attribute.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Densities
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_KilogrammePerCubicMetre")]
    [UnitSymbols(DefaultUnitSymbols.KilogrammePerCubicMetre, "kg/m3", "kgm{0}(1}⁻³", "kgm-3", "kg m{0}(1}⁻³", "kg m-3", "kg.m{0}(1}⁻³", "kg.m-3", "kg·m{0}(1}⁻³", "kg·m-3")]
    public sealed class KilogrammePerCubicMetre : Density
    {
        public KilogrammePerCubicMetre() { }
        public KilogrammePerCubicMetre(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 means values in this unit are already on the Density base scale.
            get { return 1.0; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.KilogrammePerCubicMetre; }
        }
    }
}
