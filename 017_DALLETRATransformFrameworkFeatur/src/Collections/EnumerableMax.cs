namespace DALLETRA.TransformFramework.Features.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Attributes;
    using Resources;

    /// <summary>
    /// Performs the aggregate function 'Max' on an enumerable data source.
    /// </summary>
    [Serializable]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_EnumerableMax",
        DescriptionKey = "Description_EnumerableMax"
        )]
    public class EnumerableMax<T> : EnumerableMinMaxBase<T>
        where T : IComparable<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableMax&lt;T&gt;"/> class.
        /// </summary>
        public EnumerableMax()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableMax&lt;T&gt;"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public EnumerableMax(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Finds the maximum in the enumerable source.
        /// </summary>
        /// <param name="list">The list to search.</param>
        protected override T Invoke(IEnumerable<T> list) 
        {
            // Max on an empty sequence of a non-nullable value type throws
            // InvalidOperationException, while for reference or nullable types it returns null;
            // nulls in the source are skipped.
            return list.Max();
        }
    }
}
