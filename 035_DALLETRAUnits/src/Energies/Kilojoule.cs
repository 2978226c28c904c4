/*
 * Defines the kilojoule as an Energy unit that UnitSymbolRegistry matches from "kJ".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Energies
{
    /// <summary>
    ///     Implements the Kilojoule unit of energy.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Kilojoule")]
    [UnitSymbols("kJ")]
    public sealed class Kilojoule : Energy
    {
        public Kilojoule() { }
        public Kilojoule(double value) : base(value) { }

        #region EnergyUnit Members

        protected override double BaseUnitConversionFactor
        {
            // One kilojoule is 1000 base energy units, the scale on which Joule has a factor of 1,
            // so 2.5 kJ gives 2500, which equals 2500 J.
            get { return 1000; }
        }

        protected override string Abbreviation
        {
            get { return "kJ"; }
        }

        #endregion
    }
}
