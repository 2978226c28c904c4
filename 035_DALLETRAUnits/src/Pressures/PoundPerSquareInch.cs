using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Pressures
{
    /// <summary>
    ///     Represents the pound-force per square inch unit of stress/pressure
    /// </summary>
    /// <remarks>
    ///     <para>One psi = 6894.75729 Pa</para>
    /// </remarks>
    [Serializable]
    [UnitSymbols("psi")]
    [LocalizedTypeName(typeof (TextResources), "UnitName_PoundPerSquareInch")]
    public class PoundPerSquareInch : Pressure
    {
        /// <summary>
        /// The public default constructor makes "psi" resolvable by the symbol registry.
        /// </summary>
        public PoundPerSquareInch() { }
        public PoundPerSquareInch(double value) : base(value) { }

        #region PressureUnit Members

        protected override double BaseUnitConversionFactor
        {
            // Pascals per psi, so 100 psi gives 689,475.729 Pa; the value is rounded to the digits
            // shown in the remarks.
            get { return 6894.75729; }
        }

        protected override string Abbreviation
        {
            get { return "psi"; }
        }
        #endregion
    }
}
