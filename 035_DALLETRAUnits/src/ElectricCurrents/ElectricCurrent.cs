/*
 * Abstract family for electric current units that convert linearly through Ampere. BaseUnit
 * records "A" as the core symbol, and the dimension is current to the first power.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.ElectricCurrents
{
    /// <summary>
    /// Represents an electric current unit.
    /// </summary>
    [Serializable, BaseUnit("A"), Dimensionality(typeof(ElectricCurrent), 1)]
    public abstract class ElectricCurrent : LinearUnit<Ampere>
    {
        protected ElectricCurrent() { }

        protected ElectricCurrent(double value) : base(value)
        {
        }
    }
}
