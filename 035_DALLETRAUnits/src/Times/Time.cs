/*
 * Abstract family for time units that convert through Second, with BaseUnit "s". For example, 2 h
 * times 3600 gives 7200 s.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Times
{
    /// <summary>
    /// A time unit.
    /// </summary>
    [Serializable, BaseUnit("s"), Dimensionality(typeof(Time), 1)]
    public abstract class Time : LinearUnit<Second>
    {
        protected Time() { }

        protected Time(double value) : base(value)
        {
        }
    }
}
