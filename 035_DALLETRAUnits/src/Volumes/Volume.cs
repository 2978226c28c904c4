/*
 * Abstract base for volume units, declared as length cubed and built on LinearUnit with
 * CubicMetre.
 */
using System;

using DALLETRA.Units.Lengths;

namespace DALLETRA.Units.Volumes
{
    [Serializable]
    [Dimensionality(typeof(Length), 3)]
    public abstract class Volume : LinearUnit<CubicMetre>
    {
        /// <summary>
        /// The constructors are protected, so only concrete volume units can create instances.
        /// </summary>
        protected Volume() { }
        protected Volume(double value) : base(value) { }
    }
}
