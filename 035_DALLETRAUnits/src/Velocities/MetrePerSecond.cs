/*
 * Defines metre per second as a sealed Velocity unit with factor 1, and lists several alternative
 * spellings of its symbol.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Velocities
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_MetrePerSecond")]
    [UnitSymbols(DefaultUnitSymbols.MetrePerSecond, "ms{0}(1}⁻¹", "ms-1", "m s{0}(1}⁻¹", "m s-1", "m.s{0}(1}⁻¹", "m.s-1", "m·s{0}(1}⁻¹", "m·s-1")]
    public sealed class MetrePerSecond : Velocity
    {
        public MetrePerSecond() { }
        public MetrePerSecond(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // A factor of 1 means values in this unit are already on the Velocity base scale.
            get { return 1.0; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.MetrePerSecond; }
        }
    }
}
