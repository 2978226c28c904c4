/*
 * Abstract family for inductance units, converting linearly through Henry with dimensions time −2,
 * mass 1, current −2 and length 2. For example, 250 mH times 0.001 gives 0.25 H.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.ElectricCurrents;
using DALLETRA.Units.Masses;
using DALLETRA.Units.Times;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Inductances
{
    /// <summary>
    /// Represents a unit of inductance.
    /// </summary>
    [Serializable,
     Dimensionality(typeof(Time), -2),
     Dimensionality(typeof(Mass), 1),
     Dimensionality(typeof(ElectricCurrent), -2),
     Dimensionality(typeof(Length), 2)]
    public abstract class Inductance : LinearUnit<Henry>
    {
        protected Inductance() { }

        protected Inductance(double value) : base(value)
        {
        }
    }
}
