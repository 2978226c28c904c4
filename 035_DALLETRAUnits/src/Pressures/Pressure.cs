using System;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.Masses;
using DALLETRA.Units.Times;

namespace DALLETRA.Units.Pressures
{
    /// <summary>
    ///     An abstract representation of a unit of pressure and stress.
    /// </summary>
    [Serializable]
    [Dimensionality(typeof (Mass), 1)]
    [Dimensionality(typeof (Time), -2)]
    [Dimensionality(typeof (Length), -1)]
    public abstract class Pressure : LinearUnit<Pascal>
    {
        /// <summary>
        /// Its dimension set of mass¹ length⁻¹ time⁻² must not equal that of any other quantity
        /// class.
        /// </summary>
        protected Pressure() { }
        protected Pressure(double value) : base(value) { }
    }
}
