namespace DALLETRA.Extensions
{
    using System.Collections.Generic;

    /// <summary>
    /// The outcome of resolving the generic parameters of a type definition against a target type.
    /// </summary>
    internal class ConstraintResolutionResult
    {
        private readonly List<TypePair> m_typePairs;

        /// <summary>
        /// Creates an empty result able to hold the given number of pairs.
        /// </summary>
        public ConstraintResolutionResult(int capacity)
        {
            m_typePairs = new List<TypePair>(capacity);
        }

        /// <summary>
        /// Gets or sets whether a concrete argument conflicted, so the parameters cannot be resolved.
        /// </summary>
        public bool CannotResolve { get; set; }

        /// <summary>
        /// Gets the resolved pairs.
        /// </summary>
        public List<TypePair> TypePairs
        {
            get { return m_typePairs; }
        }
    }
}
