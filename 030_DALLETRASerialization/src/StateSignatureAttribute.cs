using System;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Includes a member in, or excludes it from, the state signature of its object. Public
    /// members count unless excluded; non-public members count only when included.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class StateSignatureAttribute : Attribute
    {
        public StateSignatureAttribute(bool include)
        {
            Include = include;
        }

        public bool Include { get; private set; }

        /// <summary>
        /// Gets or sets whether the order of the items of an enumerable member counts;
        /// otherwise the items are signed in sorted order.
        /// </summary>
        public bool OrderedEnumerable { get; set; }
    }
}
