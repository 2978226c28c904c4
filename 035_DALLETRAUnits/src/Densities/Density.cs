using System;
using DALLETRA.Common.Attributes;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.Masses;

namespace DALLETRA.Units.Densities
{
    /// <summary>
    ///     An abstract representation of a unit of density
    /// </summary>
    /// <remarks>
    ///     Concrete implementations of <see cref="Density" /> will
    ///     tend to represent a unit of density in a system of unit
    ///     measurement such as the Imperial system, or SI system.
    /// </remarks>
    [Serializable]
    [Dimensionality(typeof (Length), -3)]
    [Dimensionality(typeof (Mass), 1)]
    public abstract class Density : LinearUnit<KilogrammePerCubicMetre>
    {
        /// <summary>
        /// Density is mass¹ length⁻³; KilogrammePerCubicMetre is the base unit, and the set must
        /// stay unique among quantity classes.
        /// </summary>
        protected Density() { }
        protected Density(double value) : base(value) { }
    }
}
