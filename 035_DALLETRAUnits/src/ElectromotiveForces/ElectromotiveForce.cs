/*
 * Abstract family for electromotive force units, converting linearly through Volt with dimensions
 * mass 1, time −3, current −1 and length 2. For example, a Kilovolt of 2 times factor 1000 gives
 * 2000 V.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.Masses;
using DALLETRA.Units.ElectricCurrents;
using DALLETRA.Units.Times;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectromotiveForces
{
    /// <summary>
    /// Represents a unit of electromotive force.
    /// </summary>
    [Serializable,
     Dimensionality(typeof(Mass), 1),
     Dimensionality(typeof(Time), -3),
     Dimensionality(typeof(ElectricCurrent), -1),
     Dimensionality(typeof(Length), 2)]
    public abstract class ElectromotiveForce : LinearUnit<Volt>
    {
        protected ElectromotiveForce() { }

        protected ElectromotiveForce(double value) : base(value)
        {
        }
    }
}
