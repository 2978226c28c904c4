/*
 * Defines the nanofarad as a sealed Capacitance unit. It pairs its scale factor with the symbol
 * named in its UnitSymbols attribute and returned as its abbreviation.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Capacitances
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Nanofarad")]
    [UnitSymbols(DefaultUnitSymbols.Nanofarad)]
    public sealed class Nanofarad : Capacitance
    {
        public Nanofarad() { }
        public Nanofarad(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One nanofarad is 1e-9 farad, so 470 nF corresponds to 4.7e-7 F.
            get { return 1e-9; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Nanofarad; }
        }
    }
}
