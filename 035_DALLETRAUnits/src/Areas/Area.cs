/*
 * Groups area units into one abstract family that converts linearly through SquareMetre. The
 * Dimensionality attribute records area as length squared.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Units.Lengths;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Areas
{
    /// <summary>
    /// Represents a unit of an area.
    /// </summary>
    [Serializable, Dimensionality(typeof(Length), 2)]
    public abstract class Area : LinearUnit<SquareMetre>
    {
        protected Area() { }

        protected Area(double value) : base(value)
        {
        }
    }
}
