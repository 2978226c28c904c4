/*
 * Defines the square mile as an Area unit, giving its conversion factor and taking its display
 * symbol from DefaultUnitSymbols.
 */
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Areas
{
    [System.Serializable]
    [LocalizedTypeName(typeof(TextResources), "UnitName_SquareMile")]
    [UnitSymbols(DefaultUnitSymbols.SquareMile, "dalletra")]
    public class SquareMile : Area
    {
        public SquareMile() { }
        public SquareMile(double value) : base(value) { }

        protected override double BaseUnitConversionFactor
        {
            // One square mile is exactly 2,589,988.110336 square metres, because a mile is
            // 1609.344 m and that length is squared.
            get { return 2.589988110336e6; }
        }

        protected override string Abbreviation
        {
            get { return DefaultUnitSymbols.SquareMile; }
        }
    }
}
