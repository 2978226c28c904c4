namespace DALLETRA.TransformFramework.Features.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Attributes;
    using Resources;

    /// <summary>
    /// Performs the Intersect operation on two enumerable sequences.
    /// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_Collections")]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_EnumerableIntersect",
        DescriptionKey = "Description_EnumerableIntersect"
        )]
    public class EnumerableIntersect<T> :
        BinaryEnumerableBase<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableIntersect&lt;T&gt;"/> class.
        /// </summary>
        public EnumerableIntersect()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableIntersect&lt;T&gt;"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public EnumerableIntersect(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Performs the intersect operation.
        /// </summary>
        /// <param name="first">The first sequence.</param>
        /// <param name="second">The second sequence.</param>
        protected override T[] InvokeBinary(IEnumerable<T> first, IEnumerable<T> second) 
        {
            // Intersect keeps first's order, drops duplicates and uses default equality, so for
            // example first {1,2,2,3} and second {2,3,4} give {2,3}.
            return first.Intersect(second).ToArray();
        }
    }
}
