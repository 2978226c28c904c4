/*
 * Defines the milliampere as an ElectricCurrent unit that UnitSymbolRegistry parses from "mA".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectricCurrents
{
    /// <summary>
    ///     Implements the Milliampere (mA) electric current unit.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Milliampere")]
    [UnitSymbols("mA")]
    public sealed class Milliampere : ElectricCurrent
    {
        public Milliampere() { }
        public Milliampere(double value) : base(value) { }

        #region ElectricCurrentUnit Members

        protected override double BaseUnitConversionFactor
        {
            // A thousandth of the base current unit, so 250 mA converts to 0.25 base units, the
            // same value as 0.25 A, since Ampere has a factor of 1.
            get { return 0.001; }
        }

        protected override string Abbreviation
        {
            get { return "mA"; }
        }
        #endregion
    }
}
