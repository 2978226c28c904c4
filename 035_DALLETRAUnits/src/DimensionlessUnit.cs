/*
 * Models a plain number with no dimensions. It is its own base unit, so each conversion builds a
 * fresh DimensionlessUnit with the same value and precision, and any other target type is refused.
 */
using System;
using DALLETRA.Units;

namespace DALLETRA.Units
{
    [Serializable]
    public sealed class DimensionlessUnit : Unit<DimensionlessUnit>
    {
        public DimensionlessUnit() { }

        public DimensionlessUnit(double scalar)
            : base(scalar)
        {
        }

        public override UnitBase ConvertToBaseUnit()
        {
            return new DimensionlessUnit(Value) { Precision = this.Precision };
        }

        public override T Convert<T>()
        {
            return new DimensionlessUnit(Value) { Precision = this.Precision } as T;
        }

        /// <summary>
        /// Only the exact DimensionlessUnit type passes; any other type reaches the throw below.
        /// </summary>
        protected override UnitBase ConvertTo(Type unitType)
        {
            if (typeof(DimensionlessUnit) == unitType)
            {
                return this.Convert<DimensionlessUnit>();
            }

            throw new ArgumentException("Cannot convert a DimensionlessUnit to any other type.");
        }

        protected override string Abbreviation
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// An empty set marks the value as having no physical dimension.
        /// </summary>
        protected override DimensionSet GetDimensionSet()
        {
            return new DimensionSet();
        }
    }
}
