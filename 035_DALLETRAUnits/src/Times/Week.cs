/*
 * Defines the week as a Time unit that UnitSymbolRegistry matches from "wk".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Times
{
    /// <summary>
    ///     Represents the Week unit of time.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Week")]
    [UnitSymbols("wk")]
    public sealed class Week : Time
    {
        public Week() { }
        public Week(double value) : base(value) { }

        #region TimeUnit Members

        protected override double BaseUnitConversionFactor
        {
            // 7 × 24 × 3600 = 604800 base time units per week, so 0.5 wk gives 302400.
            get { return 604800; }
        }

        protected override string Abbreviation
        {
            get { return "wk"; }
        }
        #endregion
    }
}
