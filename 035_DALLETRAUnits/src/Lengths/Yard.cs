using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    /// <summary>
    ///     Implements the Yard unit of length.
    /// </summary>
    /// <remarks>
    ///     <para>
    ///         This is the standard unit of distance in the United Kingdom, the United States of America
    ///         and many other English-speaking countries.
    ///     </para>
    /// </remarks>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Yard")]
    [UnitSymbols("yd")]
    public class Yard : Length
    {
        /// <summary>
        /// The public default constructor makes the type eligible for creation from a symbol.
        /// </summary>
        public Yard() { }
        public Yard(double value) : base(value) { }

        #region LengthUnit Members

        /// <summary>
        /// A factor of 0.9144 m per yard, so 100 yd gives 91.44 m.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // Exact by definition
            get { return 0.9144; }
        }

        protected override string Abbreviation
        {
            get { return "yd"; }
        }
        #endregion
    }
}
