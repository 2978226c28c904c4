namespace DALLETRA.TransformFramework.Features.Collections
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Attributes;
    using Common.Attributes;
    using Resources;

    /// <summary>
    /// Sorts the items of an enumerable data source.
    /// </summary>
    [Serializable]
    [FeatureCategory(typeof(TextResources), "Category_Collections")]
    [FeatureConnectorDescription("SortAscending", typeof(TextResources),
        "FCD_EnumerableSort_SortAscending")]
    [Feature(
        ResourceType = typeof(TextResources),
        UserFacing = true,
        TemplateNameKey = "Template_EnumerableSort",
        DescriptionKey = "Description_EnumerableSort"
        )]
    public class EnumerableSort<T> :
        UnaryEnumerableBase<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableSort&lt;T&gt;"/> class.
        /// </summary>
        public EnumerableSort()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableSort&lt;T&gt;"/> class with the given name.
        /// </summary>
        /// <param name="name">The name of the new feature.</param>
        public EnumerableSort(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Adds plugs to this feature.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            // The plug only stores the flag; the order takes effect on the next sort, not on
            // already emitted results.
            AddPlug<bool>("SortAscending", SetSortAscending);
        }
        
        /// <summary>
        /// Whether to sort the list in ascending order. The default value is <see langword="true"/>.
        /// </summary>
        [LocalizedDescription(typeof(TextResources), "LD_EnumerableSort_SortAscending")]
        [DefaultValue(true)]
        public bool SortAscending
        {
            get { return m_sortAscending; }
            set { m_sortAscending = value; }
        }
        /// <summary>
        /// Starts as true to match the DefaultValue attribute on SortAscending, so an unset plug
        /// sorts ascending.
        /// </summary>
        private bool m_sortAscending = true;
        
        /// <summary>
        /// Sets the value for <see cref="SortAscending"/> from the "SortAscending" plug.
        /// </summary>
        /// <param name="data">The data to read.</param>
        protected virtual void SetSortAscending(bool data)
        {
            SortAscending = data;
        }

        /// <summary>
        /// Performs the sorting operation.
        /// </summary>
        /// <param name="list">The list to sort.</param>
        protected override T[] InvokeUnary(IEnumerable<T> list) 
        {
            // OrderBy and OrderByDescending are stable sorts using the default comparer for T, so
            // equal items keep their input order; a T with no default ordering fails here at
            // enumeration time.
            IOrderedEnumerable<T> sorted = SortAscending ?
                list.OrderBy(i => i) :
                list.OrderByDescending(i => i);

            // ToArray forces the deferred sort to run now, so the result is a snapshot and later
            // changes to the source are not reflected.
            return sorted.ToArray();
        }
    }
}
