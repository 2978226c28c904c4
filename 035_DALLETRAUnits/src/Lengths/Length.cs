/*
 * Abstract family for length units that convert through Metre, with BaseUnit "m". For example, 30
 * cm times 0.01 gives 0.3 m.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Lengths
{
    /// <summary>
    /// Represents a unit of length.
    /// </summary>
    [Serializable, BaseUnit("m"), Dimensionality(typeof(Length), 1)]
    public abstract class Length : LinearUnit<Metre>
    {
        protected Length() { }

        protected Length(double value) : base(value)
        {
        }
    }
}
