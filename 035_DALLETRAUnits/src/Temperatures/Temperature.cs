using System;
using System.Linq;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Temperatures
{
    /// <summary>
    /// A temperature unit.
    /// </summary>
    [Serializable, BaseUnit("K"), Dimensionality(typeof(Temperature), 1)]
    public abstract class Temperature : LinearUnit<Kelvin>
    {
        /// <summary>
        /// Used by subclasses and by the new() constraint during conversion.
        /// </summary>
        protected Temperature() { }

        protected Temperature(double scalar) : base(scalar)
        {
        }

        /// <summary>
        /// Converts the current temperature to its equivalent value in kelvin.
        /// This function is overridden because temperature is one of the few units
        /// which should be scaled by their linear factor, and then offset by
        /// a constant to be in the correct unit.
        /// </summary>
        public override UnitBase ConvertToBaseUnit()
        {
            // The value is shifted by FahrenheitOffset, scaled, then KelvinOffset is subtracted.
            // For DegreeFahrenheit, 212 °F gives (212 − 32) × 5/9 − AbsoluteZero. The order
            // matters because offsets do not commute with scaling.
            double convertedValue =
                (Value - this.FahrenheitOffset) * BaseUnitConversionFactor - KelvinOffset;

            // The result is a fresh Kelvin that carries this value's precision.
            return new Kelvin(convertedValue) { Precision = Precision };
        }

        /// <summary>
        /// Converts another temperature value into this unit.
        /// </summary>
        /// <typeparam name="T">The target unit type to convert to.</typeparam>
        /// <returns>The unit of the specified type.</returns>
        public override T Convert<T>()
        {
            // This cast holds because ConvertToBaseUnit always returns a Kelvin.
            Kelvin kv = (Kelvin)this.ConvertToBaseUnit();

            T dest = new T();
            // The target must derive from Temperature, otherwise destTemp is null and the next
            // step throws.
            Temperature destTemp = dest as Temperature;

            // This is the exact inverse of ConvertToBaseUnit: add KelvinOffset, divide by the
            // factor, then add FahrenheitOffset.
            destTemp.Value = (kv.Value + destTemp.KelvinOffset)
                / destTemp.BaseUnitConversionFactor + destTemp.FahrenheitOffset;

            destTemp.Precision = this.Precision;
            return destTemp as T;
        }

        /// <summary>
        /// Gets the offset to apply when converting to and from Kelvin.
        /// </summary>
        protected abstract double KelvinOffset { get; }

        /// <summary>
        /// Gets the offset to apply when converting to and from Fahrenheit.
        /// </summary>
        protected abstract double FahrenheitOffset { get; }
    }
}
