/*
 * Abstract family for energy units that convert linearly through Joule. Its attributes give
 * dimensions of length 2, mass 1 and time −2.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.Masses;
using DALLETRA.Units.Times;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Energies
{
    /// <summary>
    /// Represents a unit of energy.
    /// </summary>
    [Serializable,
     Dimensionality(typeof(Length), 2),
     Dimensionality(typeof(Mass), 1),
     Dimensionality(typeof(Time), -2)]
    public abstract class Energy : LinearUnit<Joule>
    {
        protected Energy() { }

        protected Energy(double value) : base(value)
        {
        }
    }
}
