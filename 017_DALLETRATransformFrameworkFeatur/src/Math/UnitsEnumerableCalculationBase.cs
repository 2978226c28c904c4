using System;
using DALLETRA.Units;
using DALLETRA.TypeBrowser;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Math
{
    /// <summary>
    ///   Abstract class providing the handling of calculations that use a UnitBase.
    /// </summary>
    /// <typeparam name="T">
    ///   UnitBase
    /// </typeparam>
    /// <typeparam name="TBaseUnit">
    ///   The BaseUnit.
    /// </typeparam>
    [Serializable]
    [GenericParameter("TBaseUnit", typeof(TextResources), "GPD_UnitsEnumerableCalculationBase_TBaseUnit")]
    public abstract class UnitsEnumerableCalculationBase<T, TBaseUnit> :
        ReferenceEnumerableCalculationBase<T>
        where T : Unit<TBaseUnit>
        where TBaseUnit : Unit<TBaseUnit>
    {
        #region Construction

        /// <summary>
        ///   Creates a new instance of this calculation with no name.
        /// </summary>
        public UnitsEnumerableCalculationBase()
            : base()
        {
        }

        /// <summary>
        ///   Initializes a new instance.
        /// </summary>
        /// <param name="name">
        ///   The name of this instance.
        /// </param>
        public UnitsEnumerableCalculationBase(string name)
            : base(name)
        {
        }

        #endregion

        /// <inheritdoc/>
        protected override Func<T, double> GetDoubleSelector()
        {
            // Only the numeric Value is used, so operands are taken as numbers without conversion
            // between units.
            return t => t.Value;
        }

        /// <inheritdoc/>
        protected override Func<double, T> GetTSelector()
        {
            return CreateBaseUnit;
        }

        private static T CreateBaseUnit(double value)
        {
            // The result is built as T through a constructor taking one double, or as TBaseUnit
            // when T is an abstract family such as Length; a type without one fails here at runtime.
            Type resultType = typeof(T).IsAbstract ? typeof(TBaseUnit) : typeof(T);
            object createdObject = Activator.CreateInstance(resultType, value);
            T result = (T)createdObject;
            return result;
        }
    }
}
