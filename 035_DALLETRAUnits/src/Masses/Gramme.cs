/*
 * Defines the gramme as a Mass unit that UnitSymbolRegistry matches from "g".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Masses
{
    /// <summary>
    ///     Represents the Gramme unit of mass
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Gramme")]
    [UnitSymbols("g")]
    public sealed class Gramme : Mass
    {
        public Gramme() { }
        public Gramme(double value) : base(value) { }

        #region MassUnit Members

        protected override double BaseUnitConversionFactor
        {
            // A gramme is 0.001 base mass units, so the base is a thousand grammes and 750 g gives
            // 0.75; Ounce's factor is on the same scale.
            get { return 0.001; }
        }

        protected override string Abbreviation
        {
            get { return "g"; }
        }
        #endregion
    }
}
