/*
 * Abstract family for power units that convert linearly through Watt. Its attributes give
 * dimensions of length 2, time −3 and mass 1.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.Times;
using DALLETRA.Units.Masses;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Powers
{
    /// <summary>
    /// Represents a unit of power.
    /// </summary>
    [Serializable,
     Dimensionality(typeof(Length), 2),
     Dimensionality(typeof(Time), -3),
     Dimensionality(typeof(Mass), 1)]
    public abstract class Power : LinearUnit<Watt>
    {
        protected Power() { }

        protected Power(double value) : base(value)
        {
        }
    }
}
