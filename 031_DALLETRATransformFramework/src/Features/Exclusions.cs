using System;

namespace DALLETRA.TransformFramework.Features
{
    /// <summary>
    /// This structure encapsulates information about where certain general
    /// features (for example, a cache) cannot be installed
    /// </summary>
    public struct Exclusions
    {

        // Types on which the node should not be built
        /// <summary>
        /// A specialization of <see cref="IProcessingNode"/> or <see cref="IServiceAgentNode"/>
        /// types for which a feature should not be built (for example, a cache may not be built for a
        /// site that does not support it).
        /// </summary>
        public Type[] DeterminantTypes { get; set; }


        // Types which should not be intercepted
        /// <summary>
        /// A specialization of <see cref="IProcessingNode"/> or <see cref="IServiceAgentNode"/>
        /// that should not be wrapped by the feature.
        /// </summary>
        public Type[] InterceptTypes { get; set; }

    }
}
