/*
 * Defines the nanometre as a Length unit that UnitSymbolRegistry finds under "nm".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    /// <summary>
    ///     Implements the Nanometre unit of length.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Nanometre")]
    [UnitSymbols("nm")]
    public class Nanometre : Length
    {
        public Nanometre() { }
        public Nanometre(double value) : base(value) { }

        #region LengthUnit Members

        protected override double BaseUnitConversionFactor
        {
            // There are 1e-9 base length units per nanometre, a thousandth of the Micrometre
            // factor, so 500 nm gives 0.0000005.
            get { return 0.000000001; }
        }

        protected override string Abbreviation
        {
            get { return "nm"; }
        }
        #endregion
    }
}
