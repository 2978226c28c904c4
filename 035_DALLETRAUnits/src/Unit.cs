using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using DALLETRA.Common.Attributes;
using DALLETRA.Resources;
using DALLETRA.TypeBrowser;
using DALLETRA.Units;

namespace DALLETRA.Units
{
    /// <summary>
    /// Represents a unit of measurement. This class should be derived to represent a particular
    /// unit type (such as Metre or Kelvin).
    /// </summary>
    /// <typeparam name="TBaseUnit">
    /// The type of the base unit which this unit is convertible to and from.
    /// This must be the base unit type of each unit family. For example,
    /// defining the "Length" class should look like:
    /// <code>public abstract class Length : LinearUnit&lt;Metre&gt; { /* ... */ }</code>
    /// </typeparam>
    [GenericParameter("TBaseUnit", typeof(TextResources), "GPD_Unit_TBaseUnit")]
    [Serializable]
    public abstract class Unit<TBaseUnit> : UnitBase, IComparable<Unit<TBaseUnit>>
        where TBaseUnit : Unit<TBaseUnit>
    {
        /// <summary>
        /// Caches various conversion delegates.
        /// </summary>
        private static
            Dictionary<Type, Func<Unit<TBaseUnit>, Unit<TBaseUnit>>>
            s_convertFuncs =
                new Dictionary<Type, Func<Unit<TBaseUnit>, Unit<TBaseUnit>>>();

        /// <summary>
        /// Statically stores reflected convert method information.
        /// </summary>
        private static readonly
            Dictionary<Type, MethodInfo>
            s_convertMethods =
                new Dictionary<Type, MethodInfo>();

        /// <summary>
        /// Initializes a new instance of the Unit class. The default scalar value
        /// is 0.0.
        /// </summary>
        protected Unit() { }

        /// <summary>
        /// Initializes a new instance of the Unit class with a given prinicpal
        /// scalar value. For example, the Centimetre unit subclass may be initialized
        /// with value '32' instead of '0.32'.
        /// </summary>
        /// <param name="value">The principal unit scalar value.</param>
        protected Unit(double value) : base(value) { }

        /// <summary>
        /// Converts this unit to an instance of the specified unit type.
        /// </summary>
        /// <typeparam name="T">The target unit type.</typeparam>
        /// <returns>The unit converted into the specified type.</returns>
        public abstract T Convert<T>() where T : Unit<TBaseUnit>, new();

        /// <summary>
        /// Returns the sum of two units.
        /// </summary>
        /// <param name="lhs">The left-hand side unit.</param>
        /// <param name="rhs">The right-hand side unit.</param>
        /// <returns>The sum of the two units.</returns>
        public static Unit<TBaseUnit> operator +(Unit<TBaseUnit> lhs, Unit<TBaseUnit> rhs)
        {
            // Addition is not commutative in result type: the sum takes the runtime unit type of
            // the left operand, so Centimetre + Metre yields a Centimetre.
            return lhs.Add(rhs, false);
        }

        /// <summary>
        /// Returns the difference between two units.
        /// </summary>
        /// <param name="lhs">The left-hand side unit.</param>
        /// <param name="rhs">The right-hand side unit.</param>
        /// <returns>The difference between the two units.</returns>
        public static Unit<TBaseUnit> operator -(Unit<TBaseUnit> lhs, Unit<TBaseUnit> rhs)
        {
            // The difference is expressed in the left operand's unit; a null left operand throws
            // before any conversion.
            return lhs.Add(rhs, true);
        }

        /// <summary>
        /// Determine if one unit is less than another.
        /// </summary>
        /// <param name="lhs">The left-hand side unit (the first unit to compare).</param>
        /// <param name="rhs">The right-hand side unit (the second unit to compare).</param>
        /// <returns>True if the left-hand side unit is less than the right-hand side unit.</returns>
        public static bool operator <(Unit<TBaseUnit> lhs, Unit<TBaseUnit> rhs)
        {
            // Ordering compares base-unit values, so units of different types in one family
            // compare by magnitude.
            return lhs.CompareTo(rhs) < 0;
        }

        /// <summary>
        /// Determine if one unit is greater than another.
        /// </summary>
        /// <param name="lhs">The left-hand side unit (the first unit to compare).</param>
        /// <param name="rhs">The right-hand side unit (the second unit to compare).</param>
        /// <returns>True if the left-hand side unit is greater than the right-hand side unit.</returns>
        public static bool operator >(Unit<TBaseUnit> lhs, Unit<TBaseUnit> rhs)
        {
            // A null right operand makes this true, because CompareTo treats null as smaller than
            // any unit.
            return lhs.CompareTo(rhs) > 0;
        }

        /// <summary>
        /// Calculates either the sum or difference of this unit and another,
        /// based on the 'negate' parameter.
        /// </summary>
        /// <param name="other">
        /// The unit which will be added to or subtracted from this object.
        /// </param>
        /// <param name="negate">False to add the given unit to this object,
        /// or true to subtract the other unit from this object.
        /// </param>
        /// <returns>The result of the addition or subtraction.</returns>
        protected virtual Unit<TBaseUnit> Add(Unit<TBaseUnit> other, bool negate)
        {
            // The result keeps this object's runtime type, so the caller sees the sum in the left
            // operand's unit.
            Type type = this.GetType();

            // Converting this object to its own type yields a new instance, which keeps the
            // original operands unchanged when the value is mutated below.
            Unit<TBaseUnit> result = ConvertToUnit(this, type);
            // The other operand is brought into this unit before adding. For example, 1 Metre
            // becomes 100 in Centimetre, so 32 cm + 1 m gives 132 cm.
            other = ConvertToUnit(other, type);

            // Subtraction is done by adding the negated value, so both operations share one
            // conversion path.
            double otherValue = negate ? -other.Value : other.Value;

            // For temperatures the values are added as raw scalars in the target unit, offsets
            // included.
            result.Value = result.Value + otherValue;

            return result;
        }

        /// <summary>
        /// Returns the sum of this unit and another.
        /// </summary>
        /// <param name="other">The other unit.</param>
        /// <returns>The sum of the two units.</returns>
        public Unit<TBaseUnit> Add(Unit<TBaseUnit> other)
        {
            return this.Add(other, false);
        }

        /// <summary>
        /// Returns the difference between this unit and another.
        /// </summary>
        /// <param name="other">The other unit.</param>
        /// <returns>The result of the subtraction.</returns>
        public Unit<TBaseUnit> Subtract(Unit<TBaseUnit> other)
        {
            return this.Add(other, true);
        }

        /// <summary>
        /// Converts the given unit to another type. The unit type must be
        /// one of those allowed by this unit type (e.g., specify typeof(Metre)
        /// if a Length unit is given).
        /// </summary>
        protected static Unit<TBaseUnit> ConvertToUnit(Unit<TBaseUnit> unit, Type targetUnitType)
        {
            // Get the compiled lambda method to do the conversion
            var cd = GetConvertFunc(targetUnitType);

            // Call the conversion method
            return cd(unit);
        }

        /// <summary>
        /// Builds and caches, per target type, a compiled delegate that calls Convert&lt;type&gt;()
        /// on a unit. This avoids paying reflection cost on every addition.
        /// </summary>
        private static Func<Unit<TBaseUnit>, Unit<TBaseUnit>> GetConvertFunc(Type type)
        {
            Func<Unit<TBaseUnit>, Unit<TBaseUnit>> cdFunc;

            // The static dictionary is shared by all threads using this closed generic type, so
            // every lookup and insert happens under this lock.
            lock (s_convertFuncs)
            {
                // Get the conversion function from the cache, or create it and
                // put it in the cache for next time's use.

                if (!s_convertFuncs.TryGetValue(type, out cdFunc))
                {
                    // Get the conversion method (Convert<type>):
                    ParameterExpression u_param = Expression.Parameter(typeof(Unit<TBaseUnit>));
                    // The method is resolved by name against the parameter's static type
                    // Unit<TBaseUnit>. A type that breaks the constraints of Convert<T> makes
                    // Expression.Call throw here, before anything is cached.
                    MethodCallExpression conv_call = Expression.Call(
                        u_param, "Convert", new Type[] { type });

                    // Convert result to Unit<TBaseUnit>
                    UnaryExpression conv_cast = Expression.Convert(
                        conv_call, typeof(Unit<TBaseUnit>));

                    // Construct block:
                    // {
                    //   u.Convert<type>();
                    //   return (Unit<TBaseUnit>)u.Convert<type>();
                    // }
                    BlockExpression convert_block = Expression.Block(conv_call, conv_cast);

                    // Create lambda cdFunc(u):
                    cdFunc = Expression
                        .Lambda<Func<Unit<TBaseUnit>, Unit<TBaseUnit>>>(convert_block, u_param)
                        .Compile();

                    // Store the cdFunc for later use:
                    s_convertFuncs[type] = cdFunc;
                }
            }

            // The delegate was either cached already or built and stored inside the lock, so it is
            // never null here.
            return cdFunc;
        }

        /// <summary>
        /// Compares this unit to another and returns an indicator stating which is greater.
        /// </summary>
        /// <param name="other">The other unit.</param>
        /// <returns>Less than 0 if this unit is less than the other, 0 if they are equal,
        /// greater than one otherwise.</returns>
        public int CompareTo(Unit<TBaseUnit> other)
        {
            // A null argument sorts before every unit.
            if (other == null)
            {
                return 1;
            }

            // Both sides are brought to the family base unit so that values in different units can
            // be compared directly.
            UnitBase us = ConvertToBaseUnit();
            UnitBase them = other.ConvertToBaseUnit();

            double d = us.Value;
            double o = them.Value;

            // double.Equals treats NaN as equal to NaN, so two NaN values compare as 0.
            if (d.Equals(o))
            {
                return 0;
            }
            else
            {
                // When either value is NaN and the other is not, this branch returns 1.
                return (d < o) ? -1 : 1;
            }
        }

        /// <summary>
        /// Returns a hash code for this unit.
        /// </summary>
        /// <remarks>Calculates the hash code by XORing the hash code of the
        /// principal base unit value and the type of this unit.</remarks>
        /// <returns>The hash code for this unit.</returns>
        public override int GetHashCode()
        {
            // The hash is built from the base-unit value, so equal magnitudes in different units
            // of one family hash alike. For example, 100 cm and 1 m both hash from 1.0.
            UnitBase baseUnit = this.ConvertToBaseUnit();
            // Every unit in the family shares typeof(TBaseUnit), so that term does not separate
            // units within a family.
            return baseUnit.Value.GetHashCode() ^ typeof(TBaseUnit).GetHashCode();
        }
    }
}
