using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Masses
{
    /// <summary>
    ///     Represents the Milligramme unit of mass
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Milligramme")]
    [UnitSymbols("mg")]
    public sealed class Milligramme : Mass
    {
        public Milligramme() { }
        public Milligramme(double value) : base(value) { }

        #region MassUnit Members

		/// <summary>Converts a value in the represented unit system to that in the base unit</summary>
		/// <seealso cref="Gramme"/>
		protected override double BaseUnitConversionFactor
        {
            // One milligram is 1e-6 of the mass base unit, a thousandth of a gram, so 2000 mg
            // gives 0.002.
            get { return 0.000001; }
        }

        protected override string Abbreviation
        {
            // The same text as the UnitSymbols entry, so "mg" round-trips through parsing.
            get { return "mg"; }
        }
        #endregion
    }
}
