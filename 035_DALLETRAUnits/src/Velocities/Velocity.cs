using System;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.Times;

namespace DALLETRA.Units.Velocities
{
    /// <summary>
    ///     An abstact representation of a unit of velocity.
    /// </summary>
    [Serializable]
    [Dimensionality(typeof (Time), -1)]
    [Dimensionality(typeof (Length), 1)]
    public abstract class Velocity : LinearUnit<MetrePerSecond>
    {
        /// <summary>
        /// Velocity is length¹ time⁻¹; this set must stay unique among the registered quantity
        /// classes.
        /// </summary>
        protected Velocity() { }
        protected Velocity(double value) : base(value) { }
    }
}
