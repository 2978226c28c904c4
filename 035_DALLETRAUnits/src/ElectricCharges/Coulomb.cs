/*
 * Defines the coulomb, which ElectricCharge names as its LinearUnit base, so values convert with a
 * factor of 1 and the symbol "C" maps here when text is parsed.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectricCharges
{
    /// <summary>
    ///     Implements the standard unit of electric charge.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Coulomb")]
    [UnitSymbols("C")]
    public sealed class Coulomb : ElectricCharge
    {
        /// <summary>
        /// UnitSymbolRegistry needs this constructor because it creates the unit first and then
        /// sets Value.
        /// </summary>
        public Coulomb() { }
        public Coulomb(double value) : base(value) { }

        #region ElectricChargeUnit Members

        protected override double BaseUnitConversionFactor
        {
            get { return 1; }
        }

        protected override string Abbreviation
        {
            get { return "C"; }
        }

        #endregion
    }
}
