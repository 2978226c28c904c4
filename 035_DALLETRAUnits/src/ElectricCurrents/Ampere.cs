/*
 * Defines the ampere as an ElectricCurrent unit with a factor of 1, so its values equal base
 * current values; UnitSymbolRegistry matches it from "A".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectricCurrents
{
    /// <summary>
    ///     Implements the Ampere unit of electric current.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Ampere")]
    [UnitSymbols("A")]
    public sealed class Ampere : ElectricCurrent
    {
        /// <summary>
        /// The parameterless form lets the registry create the unit by reflection.
        /// </summary>
        public Ampere() { }
        public Ampere(double value) : base(value) { }

        #region ElectricCurrentUnit Members

        protected override double BaseUnitConversionFactor
        {
            get { return 1; }
        }

        protected override string Abbreviation
        {
            get { return "A"; }
        }
        #endregion
    }
}
