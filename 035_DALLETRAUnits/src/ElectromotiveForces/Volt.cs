/*
 * Defines the volt as a sealed ElectromotiveForce unit with factor 1 and its default symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectromotiveForces
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Volt")]
    [UnitSymbols(DefaultUnitSymbols.Volt)]
    public sealed class Volt : ElectromotiveForce
    {
        public Volt() { }
        public Volt(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // The integer literal 1 is widened to double; with factor 1, the volt is the scale
            // that Millivolt is measured against.
            get { return 1; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Volt; }
        }
    }
}
