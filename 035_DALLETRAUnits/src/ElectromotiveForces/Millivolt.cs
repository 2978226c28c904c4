/*
 * Defines the millivolt as a sealed ElectromotiveForce unit with its scale factor and its default
 * symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectromotiveForces
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Millivolt")]
    [UnitSymbols(DefaultUnitSymbols.Millivolt)]
    public sealed class Millivolt : ElectromotiveForce
    {
        public Millivolt() { }
        public Millivolt(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One millivolt is 1e-3 volt, so 1500 mV corresponds to 1.5 V on the volt scale, whose
            // factor is 1.
            get { return 1e-3; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Millivolt; }
        }
    }
}
