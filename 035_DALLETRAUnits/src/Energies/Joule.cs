/*
 * Defines the joule as an Energy unit with a factor of 1, the scale on which Kilojoule and
 * Megajoule multiply up; UnitSymbolRegistry maps "J" to it.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Energies
{
    /// <summary>
    ///     Implements the Joule unit of energy.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Joule")]
    [UnitSymbols("J")]
    public sealed class Joule : Energy
    {
        public Joule() { }
        public Joule(double value) : base(value) { }

        #region EnergyUnit Members

        protected override double BaseUnitConversionFactor
        {
            get { return 1; }
        }

        protected override string Abbreviation
        {
            // This matches the UnitSymbols entry, so the same text finds this type again when it
            // is parsed.
            get { return "J"; }
        }

        #endregion
    }
}
