using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Times
{
    /// <summary>
    ///     Represents the Tick unit of time
    /// </summary>
    /// <remarks>
    ///     <para>A tick is 100 nanoseconds (ns), or one 10 millionth (10-7) of a seocnd.</para>
    /// </remarks>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Tick")]
    [UnitSymbols("tick")]
    public sealed class Tick : Time
    {
        /// <summary>
        /// The symbol is the whole word "tick"; parsing it needs no abbreviation.
        /// </summary>
        public Tick() { }
        public Tick(double value) : base(value) { }

        #region TimeUnit Members

        /// <summary>
        ///     Converts a value in the represented unit system to that in the base unit
        ///     <seealso cref="Nanosecond" />
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // 1 tick = 100 nanosecond
            get { return 0.0000001; }
        }

        /// <summary>
        /// The same text as the UnitSymbols entry, so "tick" round-trips through parsing.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "tick"; }
        }
        #endregion
    }
}
