using System;
using System.Collections.Generic;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// A base class supporting operations on an enumerable input list resulting in an enumerable result.
    /// </summary>
    /// <typeparam name="T">The type of the values to be operated on.</typeparam>
    [Serializable()]
    public abstract class UnaryEnumerableBase<T> : EnumerableBase<T>
    {
        /// <summary>
        /// Initialises a new instance with default parameters.
        /// </summary>
        protected UnaryEnumerableBase()
        {
        }

        /// <summary>
        /// Initialises a new instance with the given input parameters.
        /// </summary>
        /// <param name="name">The name.</param>
        protected UnaryEnumerableBase(string name)
            : base(name)
        {
        }

        /// <inheritdoc/>
        protected override bool IsBinaryOperation
        {
            // Reports a single input so the base type routes calls to the one-list Invoke.
            get
            {
                return false;
            }
        }

        /// <inheritdoc/>
        protected sealed override T[] Invoke(IEnumerable<T> list)
        {
            // Sealed so that derived types implement InvokeUnary instead of replacing this
            // routing.
            return InvokeUnary(list);
        }

        /// <inheritdoc/>
        protected override T[] Invoke(IEnumerable<T> first, IEnumerable<T> second)
        {
            // Unary operations never accept two inputs.
            throw new NotSupportedException();
        }

        /// <summary>
        /// When overridden in a derivative, defines the unary behaviour processing a single <see cref="IEnumerable{T}"/>.
        /// </summary>
        /// <param name="list">The enumerable sequence to be operated on.</param>
        /// <returns>The resulting sequence of values.</returns>
        protected abstract T[] InvokeUnary(IEnumerable<T> list);
    }
}
