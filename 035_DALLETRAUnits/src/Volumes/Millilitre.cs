/*
 * Defines the millilitre as a sealed Volume unit with its scale factor and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Volumes
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Millilitre")]
    [UnitSymbols(DefaultUnitSymbols.Millilitre)]
    public sealed class Millilitre : Volume
    {
        public Millilitre() { }
        public Millilitre(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One millilitre is 1e-6 cubic metre, a thousandth of a litre, so 250 mL corresponds
            // to 2.5e-4 m³.
            get { return 1e-6; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Millilitre; }
        }
    }
}
