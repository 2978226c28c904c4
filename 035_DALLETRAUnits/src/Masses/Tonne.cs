/*
 * Defines the tonne as a sealed Mass unit with its scale factor and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Masses
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Tonne")]
    [UnitSymbols(DefaultUnitSymbols.Tonne)]
    public sealed class Tonne : Mass
    {
        public Tonne() { }
        public Tonne(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One tonne is 1000 kilogrammes, so 2.5 t corresponds to 2500 kg.
            get { return 1000;}
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Tonne; }
        }
    }
}
