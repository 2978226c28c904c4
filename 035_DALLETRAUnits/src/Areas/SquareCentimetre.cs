/*
 * Defines the square centimetre as an Area unit, parsed from either "cm²" or "cm2" and displayed
 * as "cm²".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Areas
{
    /// <summary>
    ///     Implements the SquareCentimetre unit of area.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_SquareCentimetre")]
    [UnitSymbols("cm²", "cm2")]
    public sealed class SquareCentimetre : Area
    {
        public SquareCentimetre() { }
        public SquareCentimetre(double value) : base(value) { }

        #region 

        protected override double BaseUnitConversionFactor
        {
            // A centimetre squared is 0.01 × 0.01 of the base area unit, so 250 cm² gives 0.025.
            get { return 0.0001; }
        }

        protected override string Abbreviation
        {
            get { return "cm²"; }
        }
        #endregion
    }
}
