/*
 * Defines the nanosecond as a Time unit that UnitSymbolRegistry matches from "ns".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Times
{
    /// <summary>
    ///     Implements the Nanosecond unit of time.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Nanosecond")]
    [UnitSymbols("ns")]
    public sealed class Nanosecond : Time
    {
        public Nanosecond() { }
        public Nanosecond(double value) : base(value) { }

        #region TimeUnit Members

        protected override double BaseUnitConversionFactor
        {
            // There are 1e-9 base time units per nanosecond, a hundredth of Tick's 1e-7, so 250 ns
            // gives 0.00000025.
            get { return 0.000000001; }
        }

        protected override string Abbreviation
        {
            get { return "ns"; }
        }
        #endregion
    }
}
