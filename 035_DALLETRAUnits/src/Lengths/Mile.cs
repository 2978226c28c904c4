/*
 * Defines the mile as a Length unit that UnitSymbolRegistry matches from "mi" and that converts to
 * other lengths through its factor.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    /// <summary>
    ///     Represents the Mile unit of length.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Mile")]
    [UnitSymbols("mi")]
    public sealed class Mile : Length
    {
        public Mile() { }
        public Mile(double value) : base(value) { }

        #region LengthUnit Members

        /// <summary>
        /// There are 1609.344 base length units per mile; set against Kilometre's factor of 1000,
        /// this makes 10 mi equal 16.09344 km.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // Exact by definition
            get { return 1609.344; }
        }

        protected override string Abbreviation
        {
            get { return "mi"; }
        }
        #endregion
    }
}
