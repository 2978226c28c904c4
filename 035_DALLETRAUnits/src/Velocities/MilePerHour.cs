/*
 * Defines miles per hour as a Velocity unit, matched from "mph" and converted to the
 * MetrePerSecond base of Velocity.
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Velocities
{
    /// <summary>
    ///     Implements the Mile-per-Hour unit of velocity.
    /// </summary>
    [Serializable]
    [UnitSymbols("mph")]
    [LocalizedTypeName(typeof (TextResources), "UnitName_MilePerHour")]
    public sealed class MilePerHour : Velocity
    {
        public MilePerHour() { }
        public MilePerHour(double value) : base(value) { }

        #region VelocityUnit Members

        protected override double BaseUnitConversionFactor
        {
            // This is 1609.344 m over 3600 s, so 50 mph gives 22.352 m/s.
            get { return 0.44704; }
        }

        protected override string Abbreviation
        {
            get { return "mph"; }
        }
        #endregion
    }
}
