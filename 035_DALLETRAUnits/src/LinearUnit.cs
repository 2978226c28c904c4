using System;
using System.Linq;
using System.Reflection;

namespace DALLETRA.Units
{
    /// <summary>
    /// Represents a unit which can be converted to and from a base unit
    /// by multiplying the two scalar values.
    /// </summary>
    /// <typeparam name="TBaseUnit">The core unit type.</typeparam>
    [Serializable]
    public abstract class LinearUnit<TBaseUnit> : Unit<TBaseUnit>
        where TBaseUnit : LinearUnit<TBaseUnit>, new()
    {
        /// <summary>
        /// The parameterless constructor is needed because Convert&lt;T&gt; and ConvertToBaseUnit
        /// create their results with new().
        /// </summary>
        protected LinearUnit() { }

        protected LinearUnit(double value) : base(value)
        {
        }

        /// <summary>
        /// This is filled in lazily per instance by GetConvertMethod.
        /// </summary>
        private MethodInfo m_convertMethod;

        /// <summary>
        /// Converts the current unit to its base unit by multiplying by the conversion factor.
        /// </summary>
        public override UnitBase ConvertToBaseUnit()
        {
            // Returns a new base-unit instance on every call, so callers may mutate it freely.
            TBaseUnit bu = new TBaseUnit();
            // The base value is the scalar times the factor. For example, 32 cm gives 32 × 0.01 =
            // 0.32 m.
            bu.Value = Value * BaseUnitConversionFactor;
            bu.Precision = Precision;
            return bu;
        }

        /// <summary>
        /// The factor to convert a value in this unit to its equivalent value in the base unit.
        /// </summary>
        protected abstract double BaseUnitConversionFactor { get; }

        /// <summary>
        /// Converts the base unit value stored in this object to an instance of
        /// the specified unit type.
        /// </summary>
        /// <typeparam name="T">The target unit type.</typeparam>
        /// <returns>An instance of the base unit converted into the specified type.</returns>
        public override T Convert<T>()
        {
            // This cast holds because ConvertToBaseUnit here always creates a TBaseUnit.
            TBaseUnit bu = (TBaseUnit)this.ConvertToBaseUnit();

            T thisUnit = new T();
            // This relies on T deriving from LinearUnit<TBaseUnit>. A target of another kind makes
            // the cast yield null and the next line throw.
            LinearUnit<TBaseUnit> targetUnit = thisUnit as LinearUnit<TBaseUnit>;
            // The base value is divided by the target's factor. For example, 0.32 m / 0.0254 ≈
            // 12.6 in.
            targetUnit.Value = bu.Value / targetUnit.BaseUnitConversionFactor;
            // Precision is carried over from the source, not from the target.
            targetUnit.Precision = this.Precision;
            return targetUnit as T;
        }

        /// <summary>
        /// Gets the reflected Convert method.
        /// </summary>
        private MethodInfo GetConvertMethod()
        {
            // We can cache the calculation of reflected conversion method information:
            return m_convertMethod
                ?? (m_convertMethod = this.GetType().GetMethod(
                    "Convert",
                    BindingFlags.Instance | BindingFlags.Public,
                    null,
                    Type.EmptyTypes,
                    null));
        }

        /// <summary>
        /// Converts this unit to a different unit type.
        /// </summary>
        /// <param name="unitType">The target unit type.</param>
        /// <returns>The result of the conversion.</returns>
        protected override UnitBase ConvertTo(Type unitType)
        {
            // The public parameterless instance method named Convert is the generic Convert<T>
            // definition.
            MethodInfo member = GetConvertMethod();

            MethodInfo generic;
            try
            {
                // MakeGenericMethod throws ArgumentException when unitType violates the
                // constraints on T, such as a unit from another family.
                generic = member.MakeGenericMethod(unitType);
            }
            catch (ArgumentException)
            {
                // This rethrows the error with both type names so the message names the failed
                // pair.
                throw new ArgumentException(String.Format("Cannot convert from {0} to {1}.", this.GetType().Name, unitType.Name));
            }

            // Conversion is invoked through reflection, so any exception thrown inside Convert
            // arrives wrapped in TargetInvocationException.
            object result = generic.Invoke(this, null);
            return (UnitBase)result;
        }
    }
}
