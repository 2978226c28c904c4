/*
 * Defines the litre as a sealed Volume unit with its scale factor and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Volumes
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Litre")]
    [UnitSymbols(DefaultUnitSymbols.Litre)]
    public sealed class Litre : Volume
    {
        public Litre() { }
        public Litre(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One litre is a thousandth of a cubic metre, so 750 L corresponds to 0.75 m³.
            get { return 0.001; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Litre; }
        }
    }
}
