/*
 * Defines the acre as an Area unit that converts through a fixed factor and that
 * UnitSymbolRegistry finds under the symbol "ac".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Areas
{
    /// <summary>
    ///     Implements the Acre area unit.
    /// </summary>
    /// <remarks>
    /// <para>One acre =  4046.85642 square metres</para>
    /// </remarks>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Acre")]
    [UnitSymbols("ac")]
    public class Acre : Area
    {
        public Acre() { }
        public Acre(double value) : base(value) { }

        #region AreaUnit Members

        protected override double BaseUnitConversionFactor
        {
            // One acre counts as 4046.85642 base area units, so 2 ac gives 8093.71284.
            get { return 4046.85642; }
        }
        protected override string Abbreviation
        {
            get { return "ac"; }
        }
        #endregion
    }
}
