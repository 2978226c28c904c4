/*
 * Defines the ounce as a Mass unit that UnitSymbolRegistry matches from "oz".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Masses
{
	/// <summary>
	/// Represents the Ounce (avoirdupois) unit of mass
	/// </summary>
	[Serializable]
	[LocalizedTypeName(typeof(TextResources), "UnitName_Ounce")]
    [UnitSymbols("oz")]
	public class Ounce : Mass
	{
		public Ounce() {}
		public Ounce(double value) : base(value) {}

		#region MassUnit Members

		protected override double BaseUnitConversionFactor
		{
			// There are 0.0283495 base mass units per ounce, which is about 28.35 g by Gramme's
			// factor, so 16 oz gives 0.453592.
			get { return 0.0283495; }
		}

		protected override string Abbreviation
		{
			get { return "oz"; }
		}
		#endregion
	}
}
