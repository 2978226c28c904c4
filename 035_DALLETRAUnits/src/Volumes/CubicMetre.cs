/*
 * Defines the cubic metre as a sealed Volume unit with factor 1, plus an ASCII symbol alternative.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Volumes
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_CubicMetre")]
    [UnitSymbols(DefaultUnitSymbols.CubicMetre, "m3")]
    public sealed class CubicMetre : Volume
    {
        public CubicMetre() { }
        public CubicMetre(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 fits its role as the type argument of Volume's LinearUnit base.
            get { return 1; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.CubicMetre; }
        }
    }
}
