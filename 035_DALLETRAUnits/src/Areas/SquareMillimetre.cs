/*
 * Defines the square millimetre as an Area unit, parsed from "mm²" or "mm2" and displayed with the
 * superscript form.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Areas
{
    /// <summary>
    ///     Implements the SquareMillimetre unit of area
    /// </summary>
    /// <remarks>
    ///     <para>SI unit of area</para>
    /// </remarks>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_SquareMillimetre")]
    [UnitSymbols("mm²", "mm2")]
    public sealed class SquareMillimetre : Area
    {
        public SquareMillimetre() { }
        public SquareMillimetre(double value) : base(value) { }

        #region 

        protected override double BaseUnitConversionFactor
        {
            // That is 0.001 × 0.001 base area units, so 5000 mm² gives 0.005; the factor is a
            // hundredth of the SquareCentimetre factor.
            get { return 0.000001; }
        }

        protected override string Abbreviation
        {
            get { return "mm²"; }
        }
        #endregion
    }
}
