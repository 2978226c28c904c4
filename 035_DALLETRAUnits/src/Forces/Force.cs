using System;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.Masses;
using DALLETRA.Units.Times;

namespace DALLETRA.Units.Forces
{
    /// <summary>
    ///     An abstract representation of a unit of force
    /// </summary>
    /// <remarks>
    ///     Concrete implementations of <see cref="Force" /> will
    ///     tend to represent a unit of force in a system of unit
    ///     measurement such as the Imperial system, or SI system.
    /// </remarks>
    [Serializable]
    [Dimensionality(typeof (Length), 1)]
    [Dimensionality(typeof (Time), -2)]
    [Dimensionality(typeof (Mass), 1)]
    public abstract class Force : LinearUnit<Newton>
    {
        /// <summary>
        /// Force is mass × length × time⁻²; that set must stay distinct from every other registered
        /// quantity class.
        /// </summary>
        protected Force() { }
        protected Force(double value) : base(value) { }
    }
}
