/*
 * Defines the millisecond as a Time unit that UnitSymbolRegistry matches from "ms".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Times
{
    /// <summary>
    ///     Implements the Millisecond unit of time.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Millisecond")]
    [UnitSymbols("ms")]
    public sealed class Millisecond : Time
    {
        public Millisecond() { }
        public Millisecond(double value) : base(value) { }

        #region TimeUnit Members

        protected override double BaseUnitConversionFactor
        {
            // A millisecond is a thousandth of the base time unit, on the scale where Week has
            // 604800, so 1500 ms gives 1.5.
            get { return 0.001; }
        }

        protected override string Abbreviation
        {
            get { return "ms"; }
        }
        #endregion
    }
}
