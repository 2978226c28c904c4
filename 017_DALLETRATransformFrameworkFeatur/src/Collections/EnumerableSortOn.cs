namespace DALLETRA.TransformFramework.Features.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Attributes;

    /// <summary>
    /// Represents a component that sorts the elements of a sequence in a 
    /// specific order.
    /// </summary>
    [Serializable]
    [FeatureConnectorDescription("In", typeof(TextResources), "FCD_EnumerableSortOn_In")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_EnumerableSortOn", DescriptionKey = "Description_EnumerableSortOn")]
    [FeatureCategory(typeof(TextResources), "Category_Collections")]
    public class EnumerableSortOn<TIn, TOut> : EnumerableSortOnBase<IEnumerable<TIn>, TIn, TOut>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableSortOn{TIn, TOut}"/>
        /// class.
        /// </summary>
        public EnumerableSortOn()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableSortOn&lt;TIn, TOut&gt;"/>
        /// class.
        /// </summary>
        /// <param name="name">The name of the instance.</param>
        public EnumerableSortOn(string name)
            : base(name)
        { }

        /// <summary>
        /// Performs the specified operation.
        /// </summary>
        /// <param name="list">The input array.</param>
        /// <returns>The result of the operation applied to the array.</returns>
        protected override IOrderedEnumerable<TIn> InvokeOperation(IEnumerable<TIn> list)
        {
            // Both sorts are stable, so items with equal keys keep their input order. They are
            // also deferred, so InvokeFunction runs only when the result is enumerated. The
            // ordered result lets callers chain further orderings.
            if (!SortAscending)
                return list.OrderByDescending(i => InvokeFunction(i));
            return list.OrderBy(i => InvokeFunction(i));
        }
    }
}
