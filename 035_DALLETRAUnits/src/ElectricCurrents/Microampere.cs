/*
 * Defines the microampere as an ElectricCurrent unit, scaled by 1e-6 and written with the micro
 * sign.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectricCurrents
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Microampere")]
    [UnitSymbols(DefaultUnitSymbols.Microampere, "uA")]
    public sealed class Microampere : ElectricCurrent
    {
        public Microampere() { }
        public Microampere(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One microampere is 1e-6 ampere, so 250 µA corresponds to 2.5e-4 A.
            get { return 1e-6; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Microampere; }
        }
    }
}
