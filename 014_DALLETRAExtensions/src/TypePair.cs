namespace DALLETRA.Extensions
{
    using System;

    /// <summary>
    /// Pairs a generic type parameter with the type it has been constrained (resolved) to.
    /// </summary>
    public class TypePair
    {
        private readonly Type m_genericParameter;

        /// <summary>
        /// Creates a pair for the given generic parameter, with no constrained type yet.
        /// </summary>
        /// <param name="genericParameter">The generic type parameter.</param>
        public TypePair(Type genericParameter)
        {
            m_genericParameter = genericParameter;
        }

        /// <summary>
        /// Gets the generic type parameter.
        /// </summary>
        public Type GenericParameter
        {
            get { return m_genericParameter; }
        }

        /// <summary>
        /// Gets or sets the type the generic parameter resolves to, or null if it is not constrained.
        /// </summary>
        public Type ConstrainedType { get; set; }
    }
}
