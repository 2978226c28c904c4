using System;
using DALLETRA.Common;

namespace DALLETRA.TransformFramework.Attributes
{
    /// <summary>
    /// Represents an attribute that marks a feature's input connector.
    /// </summary>
    [Serializable]
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
    public class FeatureInputAttribute : FeatureConnectorAttribute
    {
        /// <summary>
        /// AllowMultiple is false, so a member can carry only one input marker.
        /// </summary>
        public FeatureInputAttribute(string name)
            : base(name)
        { }

    }
}
