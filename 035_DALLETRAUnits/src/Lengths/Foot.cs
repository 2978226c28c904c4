/*
 * Defines the foot as a Length unit. Unlike most units here, the class is not sealed, so it can be
 * subclassed.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_Foot")]
    [UnitSymbols(DefaultUnitSymbols.Foot)]
    public class Foot : Length
    {
        public Foot() { }
        public Foot(double value) : base(value) { }
    
        protected override double BaseUnitConversionFactor
        {
            // One foot is exactly 0.3048 metre, so 10 ft corresponds to 3.048 m.
            get { return 0.3048; }
        }
    
        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.Foot; }
        }
    }
}
