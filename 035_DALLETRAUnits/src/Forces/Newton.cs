/*
 * Defines the newton, which Force names as its LinearUnit base, so it converts with a factor of 1;
 * UnitSymbolRegistry maps "N" to this type.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Forces
{
    /// <summary>
    ///     Implements the Newton unit of force.
    /// </summary>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Newton")]
    [UnitSymbols("N")]
    public sealed class Newton : Force
    {
        /// <summary>
        /// The registry calls this constructor by reflection and sets Value after it creates the
        /// object.
        /// </summary>
        public Newton() { }
        public Newton(double value) : base(value) { }

        #region ForceUnit Members

        protected override double BaseUnitConversionFactor
        {
            get { return 1; }
        }

        protected override string Abbreviation
        {
            get { return "N"; }
        }
        #endregion
    }
}
