/*
 * Defines kilometres per hour as a Velocity unit that converts to the MetrePerSecond base through
 * a stored factor; UnitSymbolRegistry accepts each spelling in the UnitSymbols list, while
 * Abbreviation always shows "km/h".
 */
using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Velocities
{
    /// <summary>
    ///     Implements the Kilometre-per-hour unit of velocity
    /// </summary>
    [Serializable]
    [UnitSymbols("km/h", "kmh{0}(1}⁻¹", "kmh-1", "km h{0}(1}⁻¹", "km h-1", "km.h{0}(1}⁻¹", "km.h-1", "km·h{0}(1}⁻¹", "km·h-1")]
    [LocalizedTypeName(typeof (TextResources), "UnitName_KilometrePerHour")]
    public sealed class KilometrePerHour : Velocity
    {
        public KilometrePerHour() { }
        public KilometrePerHour(double value) : base(value) { }

        #region VelocityUnit Members

        protected override double BaseUnitConversionFactor
        {
            get { return s_factor; }
        }

        protected override string Abbreviation
        {
            get { return "km/h"; }
        }
        #endregion

        /// <summary>
        /// The factor is written as a literal, so 36 km/h times it gives 10 in MetrePerSecond.
        /// </summary>
        private static readonly double s_factor = 0.2777777777777778; // 1000 / 3600;
    }
}
