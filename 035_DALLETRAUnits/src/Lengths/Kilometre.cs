/*
 * Defines the kilometre as a Length unit that UnitSymbolRegistry matches from "km".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    /// <summary>
    ///     Represents the Kilometre unit of length
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Kilometre")]
    [UnitSymbols("km")]
    public sealed class Kilometre : Length
    {
        public Kilometre() { }
        public Kilometre(double value) : base(value) { }

        #region LengthUnit Members

        protected override double BaseUnitConversionFactor
        {
            // One kilometre is 1000 base length units; Kilometre, Mile and Nanometre all scale
            // against the same base, so 1 mi converts to 1.609344 km.
            get { return 1000; }
        }

        protected override string Abbreviation
        {
            get { return "km"; }
        }
        #endregion
    }
}
