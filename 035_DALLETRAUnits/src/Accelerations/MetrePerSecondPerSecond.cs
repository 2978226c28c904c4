/*
 * Defines the unit that Acceleration uses as its LinearUnit base, so its factor to the base is 1;
 * the UnitSymbols list gives UnitSymbolRegistry the spellings it matches when parsing text.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Accelerations
{
    /// <summary>
    ///     Implements the standard unit of acceleration.
    /// </summary>
    [Serializable]
    [UnitSymbols("m/s²", "m/s2", "ms{0}(1}⁻²", "ms-2", "m s{0}(1}⁻²", "m s-2", "m.s{0}(1}⁻²", "m.s-2", "m·s{0}(1}⁻²", "m·s-2")]
    [LocalizedTypeName(typeof (TextResources), "UnitName_MetrePerSecondPerSecond")]
    public sealed class MetrePerSecondPerSecond : Acceleration
    {
        /// <summary>
        /// UnitSymbolRegistry creates parsed values through this constructor and then assigns
        /// Value.
        /// </summary>
        public MetrePerSecondPerSecond() { }
        public MetrePerSecondPerSecond(double value) : base(value) { }

        #region AccelerationUnit Members

        protected override double BaseUnitConversionFactor
        {
            get { return 1; }
        }

        protected override string Abbreviation
        {
            get { return "m/s²"; }
        }
        #endregion
    }
}
