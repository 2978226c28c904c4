using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    /// <summary>
    ///     Implements the Micrometre unit of length.
    /// </summary>
#pragma warning disable 1591
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Micrometre")]
    [UnitSymbols("µm", "um")]
    public sealed class Micrometre : Length
    {
        public Micrometre() { }
        public Micrometre(double value) : base(value) { }

        #region LengthUnit Members

        protected override double BaseUnitConversionFactor
        {
            // A micrometre is a millionth of the base length unit, so 25 µm gives 0.000025.
            get { return 0.000001; }
        }

        protected override string Abbreviation
        {
            get { return "µm"; }
        }
        #endregion
    }
#pragma warning restore 1591
}
