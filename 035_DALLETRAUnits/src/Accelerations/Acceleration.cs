using System;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.Times;

namespace DALLETRA.Units.Accelerations
{
    /// <summary>
    ///     An abstract representation of a unit of acceleration.
    /// </summary>
    [Serializable]
    [Dimensionality(typeof (Time), -2)]
    [Dimensionality(typeof (Length), 1)]
    public abstract class Acceleration : LinearUnit<MetrePerSecondPerSecond>
    {
        /// <summary>
        /// Acceleration is length¹ time⁻², distinct from velocity's length¹ time⁻¹.
        /// </summary>
        protected Acceleration() { }
        protected Acceleration(double value) : base(value) { }
    }
}
