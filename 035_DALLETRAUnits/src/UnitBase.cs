using System;
using System.Collections.Generic;
using DALLETRA.Extensions;

namespace DALLETRA.Units
{
    /// <summary>
    /// Root of every unit: a scalar value in a unit that knows its abbreviation, its dimensions
    /// and how to convert itself through its base unit.
    /// </summary>
    [Serializable]
    public abstract class UnitBase : ICloneable
    {
        #region Fields

        /// <summary>
        /// Resolves unit symbols such as "km" to unit types; shared by all units.
        /// </summary>
        private static readonly UnitSymbolRegistry s_symbolRegistry = new UnitSymbolRegistry();

        private double m_value;

        private int m_precision = 5;

        #endregion

        #region Constructors

        protected UnitBase() { }

        protected UnitBase(double value)
        {
            m_value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The scalar value in this unit.
        /// </summary>
        public double Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        /// <summary>
        /// The number of decimal places the value is rounded to for display and approximate
        /// comparison.
        /// </summary>
        public int Precision
        {
            get { return m_precision; }
            set { m_precision = value; }
        }

        /// <summary>
        /// The value rounded to Precision decimal places.
        /// </summary>
        public double RoundedValue
        {
            get { return Math.Round(m_value, m_precision); }
        }

        /// <summary>
        /// The symbol shown after the value.
        /// </summary>
        protected abstract string Abbreviation { get; }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a new instance of the family's base unit holding the same quantity.
        /// </summary>
        public abstract UnitBase ConvertToBaseUnit();

        /// <summary>
        /// Creates a new instance of the given unit type holding the same quantity.
        /// </summary>
        protected abstract UnitBase ConvertTo(Type unitType);

        /// <summary>
        /// The dimensions registered for this unit's quantity class.
        /// </summary>
        protected virtual DimensionSet GetDimensionSet()
        {
            return DimensionSetRegister.GetDimensionSet(GetType());
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Converts this unit to the unit type with the given symbol, e.g. "km". An unknown symbol
        /// or a unit of another quantity throws an <see cref="ArgumentException"/>.
        /// </summary>
        public UnitBase Convert(string symbol)
        {
            Type unitType = s_symbolRegistry.GetUnitType(symbol);
            if (unitType == null)
                throw new ArgumentException(string.Format("No unit has the symbol '{0}'.", symbol), "symbol");

            return ConvertTo(unitType);
        }

        /// <summary>
        /// Creates an instance of the given unit type with the given value.
        /// </summary>
        public static UnitBase Create(Type unitType, double value)
        {
            UnitBase result = (UnitBase)Activator.CreateInstance(unitType);
            result.Value = value;
            return result;
        }

        /// <summary>
        /// The unit types deriving from root (or root itself) that can be created by
        /// <see cref="Create"/>.
        /// </summary>
        public static IEnumerable<Type> GetConcreteTypes(Type root)
        {
            return root.GetImplementingTypesWithConstraints(
                t => typeof(UnitBase).IsAssignableFrom(t) && UnitSymbolRegistry.IsEligibleUnitType(t));
        }

        public override string ToString()
        {
            return string.Format("{0} {1}", RoundedValue, Abbreviation).TrimEnd();
        }

        #endregion

        #region Operators

        public static UnitBase operator *(UnitBase lhs, UnitBase rhs)
        {
            return Combine(lhs, rhs, false);
        }

        public static UnitBase operator /(UnitBase lhs, UnitBase rhs)
        {
            return Combine(lhs, rhs, true);
        }

        /// <summary>
        /// Multiplies or divides the base unit values and adds or subtracts the dimensions. The
        /// result is the base unit of the quantity registered for the resulting dimensions, a
        /// <see cref="DimensionlessUnit"/> when they cancel out, and otherwise an
        /// <see cref="UnknownUnit"/>.
        /// </summary>
        private static UnitBase Combine(UnitBase lhs, UnitBase rhs, bool divide)
        {
            double a = lhs.ConvertToBaseUnit().Value;
            double b = rhs.ConvertToBaseUnit().Value;
            double value = divide ? a / b : a * b;

            DimensionSet lhsSet = lhs.GetDimensionSet();
            DimensionSet rhsSet = rhs.GetDimensionSet();
            DimensionSet set = divide ? lhsSet - rhsSet : lhsSet + rhsSet;

            UnitBase result;
            if (set.IsEmpty)
            {
                result = new DimensionlessUnit(value);
            }
            else
            {
                Type quantityType = DimensionSetRegister.GetType(set);
                Type[] baseUnit = quantityType == null
                    ? Type.EmptyTypes
                    : quantityType.GetBaseGenericArguments(typeof(Unit<>));
                result = baseUnit.Length == 1
                    ? Create(baseUnit[0], value)
                    : new UnknownUnit(set, value);
            }
            return result;
        }

        #endregion
    }
}
