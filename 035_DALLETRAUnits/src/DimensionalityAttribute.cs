using System;

namespace DALLETRA.Units
{
    /// <summary>
    ///     Declares that a unit Type has the given power of another unit Type.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public class DimensionalityAttribute : Attribute
    {
        /// <summary>
        /// Count is the exponent: Pressure uses Mass 1, Length -1 and Time -2.
        /// </summary>
        public DimensionalityAttribute(Type unitType, int count)
        {
            UnitType = unitType;
            Count = count;
        }

        /// <summary>
        /// The type named here is the quantity whose power this attribute declares; several
        /// attributes together make up the dimension set.
        /// </summary>
        public Type UnitType { get; private set; }

        public int Count { get; private set; }
    }
}
