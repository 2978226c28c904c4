using DALLETRA.Common;
using System;

namespace DALLETRA.ViewModel.TypeConstraints
{
    /// <summary>
    /// Represents a constraint imposed that certain types implement a given interface
    /// or are assignable to a given type.
    /// </summary>
    /// <example>
    /// <para>The following code shows how this class can be used to ensure
    /// that a filter applies only to DateTime types.
    /// </para>
    /// <para>
    /// <code>
    ///     FilterBase filter = ...;
    ///     filter.Constraints.Add(new TypeConstraint(typeof(DateTime)));
    /// </code>
    /// </para>
    /// </example>
    internal class TypeConstraint : Constraint
    {
        private Type m_baseType;

        /// <summary>
        /// Initializes an instance of the TypeConstraint class.
        /// </summary>
        /// <param name="baseType">The base type associated with the constraint.  Types
        /// satisfy the constraint if they can be assigned to variables of type
        /// <paramref name="baseType"/>.</param>
        public TypeConstraint(Type baseType)
        {
            ArgumentValidator.CheckForNullReference(baseType, "baseType");
            m_baseType = baseType;
        }

        /// <summary>
        /// Determines whether a type satisfies the constraint.
        /// </summary>
        /// <param name="type">The type to test against the constraint.</param>
        /// <returns>True if <paramref name="type"/> satisfies the constraint,
        /// otherwise false.</returns>
        public override bool SatisfiesConstraint(Type type)
        {
            // A null type is treated as satisfying the constraint, so unknown types are never
            // rejected. Example: a DateTime base accepts typeof(DateTime) and rejects
            // typeof(string).
            return (type == null) ? true : m_baseType.IsAssignableFrom(type);
        }
    }
}
