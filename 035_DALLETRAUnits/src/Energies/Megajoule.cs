/*
 * Defines the megajoule as an Energy unit that UnitSymbolRegistry finds under "MJ".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Energies
{
    /// <summary>
    ///     Implements the Megajoule unit of energy.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Megajoule")]
    [UnitSymbols("MJ")]
    public sealed class Megajoule : Energy
    {
        public Megajoule() { }
        public Megajoule(double value) : base(value) { }

        #region EnergyUnit Members

        protected override double BaseUnitConversionFactor
        {
            // One megajoule is 1,000,000 base energy units, a thousand times the Kilojoule factor,
            // so 0.5 MJ gives 500,000.
            get { return 1000000; }
        }

        protected override string Abbreviation
        {
            get { return "MJ"; }
        }
        #endregion
    }
}
