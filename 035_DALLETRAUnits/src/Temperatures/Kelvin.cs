using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Temperatures
{
    /// <summary>
    ///     Implements the Kelvin unit of temperature.
    /// </summary>
    /// <remarks>
    ///     The Kelvin scale uses positive sign values, absolute zero being 0K.
    /// </remarks>
    [Serializable]
    [LocalizedTypeName(typeof (TextResources), "UnitName_Kelvin")]
    [UnitSymbols("K")]
    public sealed class Kelvin : Temperature
    {
        public Kelvin() { }
        public Kelvin(double value) : base(value) { }

        #region TemperatureUnit Members

        protected override double BaseUnitConversionFactor
        {
            // Kelvin is the base unit of its temperature type, so the factor is 1.
            get { return 1; }
        }

        /// <summary>
        /// Both offsets are zero because this is the reference scale the other temperature units
        /// offset from.
        /// </summary>
        protected override double KelvinOffset
        {
            get { return 0; }
        }

        protected override double FahrenheitOffset
        {
            get { return 0; }
        }

        protected override string Abbreviation
        {
            get { return "K"; }
        }
        #endregion

        /// <summary>
        /// Absolute zero on the Celsius scale, in degrees Celsius. It is not a Kelvin value, since
        /// on this scale absolute zero is 0.
        /// </summary>
        public static readonly double AbsoluteZero = -273.15;
    }
}
