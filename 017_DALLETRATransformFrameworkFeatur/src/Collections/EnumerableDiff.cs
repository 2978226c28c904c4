using System;
using System.Linq;
using System.Collections.Generic;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.TransformFramework.Server;

namespace DALLETRA.TransformFramework.Features.Collections
{
    /// <summary>
    /// This is a Filter which finds the elements of the first sequence that are not in the second sequence.
    /// </summary>
    [Serializable]
	[Feature(
		ResourceType = typeof(TextResources),
		UserFacing = true,
		TemplateNameKey = "Template_EnumerableDiff",
		DescriptionKey = "Description_EnumerableDiff")
	]
	[FeatureCategory(typeof(TextResources), "Category_Collections")]
    public class EnumerableDiff<T> : BinaryEnumerableBase<T>
    {
        #region Ctors

        public EnumerableDiff()
        {
        }

        public EnumerableDiff(string name) : base(name)
        {
        }

        #endregion


        #region Overrides

        /// <summary>
        /// Except is a set operation: the result has no duplicates and uses default equality for T.
        /// Example: {1, 1, 2, 3} minus {3} gives {1, 2}.
        /// </summary>
        protected override T[] InvokeBinary(IEnumerable<T> first, IEnumerable<T> second)
        {
            // Materialised to an array so the result is computed once and does not depend on later
            // changes to either input.
            return first.Except(second).ToArray();
        }

        #endregion
    }
}
