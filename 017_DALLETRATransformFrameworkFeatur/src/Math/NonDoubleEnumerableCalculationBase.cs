using System;
using System.Collections.Generic;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Features.Math
{
    /// <summary>
    ///   Abstract class providing the handling of calculations that don't use double.
    /// </summary>
    /// <typeparam name="T">
    ///   The type of the values calculated on.
    /// </typeparam>
    [Serializable]
    public abstract class NonDoubleEnumerableCalculationBase<T> :
        EnumerableCalculationBase<T>
    {
        #region Construction

        ///<summary>
        ///  Initializes a new instance.
        ///</summary>
        protected NonDoubleEnumerableCalculationBase()
            : base()
        {
        }

        /// <summary>
        ///   Initializes a new instance.
        /// </summary>
        /// <param name="name">
        ///   The name of this instance.
        /// </param>
        protected NonDoubleEnumerableCalculationBase(string name)
            : base(name)
        {
        }

        #endregion

        /// <summary>
        ///   Performs the calculation on the values converted to double.
        /// </summary>
        /// <param name="values">
        ///   The values to calculate on.
        /// </param>
        /// <param name="selector">
        ///   The function that converts a T to a double
        /// </param>
        /// <returns>
        ///   The result as a double.
        /// </returns>
        protected abstract double Calculate(IEnumerable<T> values, Func<T, double> selector);

        /// <summary>
        ///   Gets the function that converts a T to a double.
        /// </summary>
        protected abstract Func<T, double> GetDoubleSelector();

        /// <summary>
        ///   Gets the function that converts a double to a T.
        /// </summary>
        protected abstract Func<double, T> GetTSelector();

        /// <inheritdoc/>
        /// <remarks>
        ///   Main logic is handled here.  Uses GetDoubleSelector() and GetTSelector().
        /// </remarks>
        protected sealed override T Calculate(IEnumerable<T> values)
        {
            // The calculation runs entirely in double; for example values 2 and 4 averaged give
            // 3.0, which is then turned back into a T.
            Func<T, double> convertToDouble = this.GetDoubleSelector();
            double resultAsDouble = this.Calculate(values, convertToDouble);
            Func<double, T> convertFromDouble = this.GetTSelector();
            // The back conversion is applied once, to the aggregate only, not to each element.
            T result = convertFromDouble(resultAsDouble);
            return result;
        }
    }
}
