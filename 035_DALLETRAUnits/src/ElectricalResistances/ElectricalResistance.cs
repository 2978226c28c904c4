/*
 * Abstract family for electrical resistance units, converting linearly through Ohm. The attributes
 * record its dimensions as mass 1, current −2, length 2 and time −3.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.ElectricCurrents;
using DALLETRA.Units.Masses;
using DALLETRA.Units.Capacitances;
using DALLETRA.Units.Times;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectricalResistances
{
    /// <summary>
    /// Represents a unit of electrical resistance.
    /// </summary>
    [Serializable,
     Dimensionality(typeof(Mass), 1),
     Dimensionality(typeof(ElectricCurrent), -2),
     Dimensionality(typeof(Length), 2),
     Dimensionality(typeof(Time), -3)]
    public abstract class ElectricalResistance : LinearUnit<Ohm>
    {
        protected ElectricalResistance() { }

        /// <summary>
        /// Passes the scalar in the subclass's own scale; the subclass's factor later scales it
        /// into ohms.
        /// </summary>
        protected ElectricalResistance(double value) : base(value)
        {
        }
    }
}
