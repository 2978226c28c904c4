using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Areas
{
    /// <summary>
    ///     Implements the Hectare area unit.
    /// </summary>
    /// <remarks>
    ///     <para>The hectare is defined as 10,000 square metres.</para>
    /// </remarks>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Hectare")]
    [UnitSymbols("ha")]
    public class Hectare : Area
    {
        /// <summary>
        /// The public default constructor lets the symbol registry create this unit from "ha".
        /// </summary>
        public Hectare() { }
        public Hectare(double value) : base(value) { }

        #region AreaUnit Members

        protected override double BaseUnitConversionFactor
        {
            // One hectare is 10,000 m², so 2.5 ha gives 25,000 m².
            get { return 10000; }
        }
        protected override string Abbreviation
        {
            get { return "ha"; }
        }
        #endregion
    }
}
