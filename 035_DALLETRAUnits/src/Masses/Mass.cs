/*
 * Abstract family for mass units that convert through Kilogramme, with BaseUnit "kg". For example,
 * 2 lb times 0.453592 gives 0.907184 kg.
 */
using System;
using DALLETRA.Units;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.Units.Masses
{
    /// <summary>
    /// Represents a unit of mass.
    /// </summary>
    [Serializable, BaseUnit("kg"), Dimensionality(typeof(Mass), 1)]
    public abstract class Mass : LinearUnit<Kilogramme>
    {
        protected Mass() { }

        protected Mass(double value)
            : base(value)
        {
        }
    }
}
