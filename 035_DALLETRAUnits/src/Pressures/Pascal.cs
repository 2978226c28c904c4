/*
 * Defines the pascal, which Pressure names as its LinearUnit base, so its factor is 1;
 * PoundPerSquareInch states its factor in pascals.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Pressures
{
    /// <summary>
    ///     Implements the Pascal standard unit of pressure and stress.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Pascal")]
    [UnitSymbols("Pa")]
    public sealed class Pascal : Pressure
    {
        /// <summary>
        /// This lets UnitSymbolRegistry create the unit from "Pa" and then set Value.
        /// </summary>
        public Pascal() { }
        public Pascal(double value) : base(value) { }

        #region Unit Members

        protected override double BaseUnitConversionFactor
        {
            get { return 1; }
        }

        protected override string Abbreviation
        {
            get { return "Pa"; }
        }
        #endregion
    }
}
