using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Temperatures
{
    /// <summary>
    /// Represents the degree fahrenheit unit.
    /// </summary>
    [Serializable]
    [UnitSymbols("°F")]
    [LocalizedTypeName(typeof(TextResources), "UnitName_DegreeFahrenheit")]
    public sealed class DegreeFahrenheit : Temperature
    {
        /// <summary>
        /// Initializes a new instance of the DegreeFahrenheit class.
        /// </summary>
        public DegreeFahrenheit() { }

        /// <summary>
        /// Initializes a new instance of the DegreeFahrenheit class with the given scalar value.
        /// </summary>
        /// <param name="scalar">The scalar value (e.g., 102 degrees fahrenheit).</param>
        public DegreeFahrenheit(double scalar)
            : base(scalar)
        {
        }

        /// <summary>
        /// The factor is 5/9 because one Fahrenheit degree spans 5/9 of a kelvin.
        /// </summary>
        private static readonly double s_factor = 5d / 9d;

        /// <summary>
        /// This unit's conversion factor from kelvins.
        /// </summary>
        protected override double BaseUnitConversionFactor
        {
            // Returning the cached factor means every conversion uses the same double value.
            get { return s_factor; }
        }

        /// <summary>
        /// Kelvin.AbsoluteZero is subtracted in ConvertToBaseUnit and added back in Convert, so its
        /// sign decides the direction of the shift.
        /// </summary>
        protected override double KelvinOffset
        {
            get { return Kelvin.AbsoluteZero; }
        }

        protected override double FahrenheitOffset
        {
            // 32 is removed before scaling, because 32 °F is the freezing point of water.
            get { return 32d; }
        }

        /// <summary>
        /// Gets the symbol for the DegreeFahrenheit unit.
        /// </summary>
        protected override string Abbreviation
        {
            get { return "°F"; }
        }
    }
}
