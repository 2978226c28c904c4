/*
 * Defines the kilogramme as a sealed Mass unit with factor 1 and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Masses
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Kilogramme")]
    [UnitSymbols(DefaultUnitSymbols.Kilogramme)]
    public sealed class Kilogramme : Mass
    {
        public Kilogramme() { }
        public Kilogramme(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 makes the kilogramme the scale for mass, and Tonne is measured against
            // it.
            get { return 1.0; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Kilogramme; }
        }
    }
}
