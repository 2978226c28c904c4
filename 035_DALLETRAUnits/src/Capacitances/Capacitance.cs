/*
 * Abstract family for capacitance units, each converting through Farad by a linear factor; the
 * attributes record length −2, mass −1, current 2 and time 4.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Units.Lengths;
using DALLETRA.Units.ElectricCurrents;
using DALLETRA.Units.Masses;
using DALLETRA.Units.Times;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Capacitances
{
    /// <summary>
    /// Represents a unit of capacitance.
    /// </summary>
    [Serializable,
     Dimensionality(typeof(Length), -2),
     Dimensionality(typeof(Mass), -1),
     Dimensionality(typeof(ElectricCurrent), 2),
     Dimensionality(typeof(Time), 4)]
    public abstract class Capacitance : LinearUnit<Farad>
    {
        protected Capacitance() { }

        /// <summary>
        /// The scalar stays in the subclass's own scale, e.g. 5 for a Millifarad, which converts to
        /// 0.005 F.
        /// </summary>
        protected Capacitance(double value) : base(value)
        {
        }
    }
}
