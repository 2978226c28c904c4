using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.Math
{
    /// <summary>
    ///   Abstract class providing the handling of calculations that use a reference type.
    /// </summary>
    [Serializable]
    public abstract class ReferenceEnumerableCalculationBase<T> :
        NonDoubleEnumerableCalculationBase<T>
        where T : class
    {
        #region Construction

        ///<summary>
        ///  Initializes a new instance.
        ///</summary>
        protected ReferenceEnumerableCalculationBase()
            : base()
        {
        }

        /// <summary>
        ///   Initializes a new instance.
        /// </summary>
        /// <param name="name">
        ///   The name of this instance.
        /// </param>
        protected ReferenceEnumerableCalculationBase(string name)
            : base(name)
        {
        }

        #endregion

        /// <inheritdoc/>
        protected sealed override double Calculate(IEnumerable<T> values, Func<T, double> selector)
        {
            // Nulls are removed before any selector is applied, so derived calculations never
            // receive a null element.
            values = Sanitise(values);
            return this.CalculateInternal(values, selector);
        }

        /// <summary>
        ///   Internal calculation method with globals run on actual calculation values.
        /// </summary>
        /// <param name="values">
        ///   The values that will be passed to Calcualte().
        /// </param>
        /// <param name="selector">
        ///   The function that converts a T to a double
        /// </param>
        protected abstract double CalculateInternal(IEnumerable<T> values, Func<T, double> selector);

        /// <summary>
        ///   Processes the values and applies global checks and rules.
        /// </summary>
        /// <param name="values">
        ///   The values to be checked and processed.
        /// </param>
        /// <returns>
        ///   The values to be checked and processed.
        /// </returns>
        /// <remarks>
        ///   This implementation removes all null values from the Enumerable.
        /// </remarks>
        protected virtual IEnumerable<T> Sanitise(IEnumerable<T> values)
        {
            // Lazily filtered; an all-null or empty input reaches CalculateInternal as an empty
            // sequence.
            return values.Where(t => t != null);
        }
    }
}
