using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Areas
{
    /// <summary>
    ///     Implements the Square Kilometre area unit.
    /// </summary>
#pragma warning disable 1591
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_SquareKilometre")]
    [UnitSymbols("km²", "km2")]
    public sealed class SquareKilometre : Area
    {
        public SquareKilometre() { }
        public SquareKilometre(double value) : base(value) { }

        #region AreaUnit Members

        protected override double BaseUnitConversionFactor
        {
            // A kilometre squared is 1000 × 1000, so 3 km² gives 3,000,000 base area units.
            get { return 1000000; }
        }

        protected override string Abbreviation
        {
            get { return "km²"; }
        }
        #endregion
    }
#pragma warning restore 1591
}
