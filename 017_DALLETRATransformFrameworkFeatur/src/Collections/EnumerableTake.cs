namespace DALLETRA.TransformFramework.Features.Collections
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using DALLETRA.Common.Attributes;
    using DALLETRA.Events;
    using DALLETRA.Resources;
    using DALLETRA.TransformFramework.Attributes;

    /// <summary>
    /// Represents a software component that returns the specified number of 
    /// contiguous elements from the start of an enumerable collection.
    /// </summary>
    /// <typeparam name="T">The type of the array elements.</typeparam>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_EnumerableTake", DescriptionKey = "Description_EnumerableTake")]
    [FeatureConnectorDescription("TakeCount", typeof(TextResources), "FCD_EnumerableTake_TakeCount")]
    [FeatureCategory(typeof(TextResources), "Category_Collections")]
    public class EnumerableTake<T> : UnaryEnumerableBase<T>
    {
        /// <summary>
        /// Stores the number of elements to take.
        /// </summary>
        private int m_takeCount;


        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableTake{T}"/>
        /// class.
        /// </summary>
        public EnumerableTake()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="EnumerableTake&lt;T&gt;"/>
        /// class.
        /// </summary>
        /// <param name="name">The name of the instance.</param>
        public EnumerableTake(string name)
            : base(name)
        { }

        /// <summary>
        /// Creates plugs that the component supports by default.
        /// </summary>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            // The plug only updates TakeCount for later invocations and produces no output itself.
            AddPlug<int>("TakeCount", SetTakeCount);
        }


        /// <summary>
        /// Gets or sets the number of elements to take.
        /// </summary>
        [LocalizedDescription(typeof(TextResources), "LD_EnumerableTake_TakeCount")]
        [LocalizedCategory(typeof(TextResources), "Category_Operation")]
        [DefaultValue(0)]
        public int TakeCount
        {
            get
            {
                return m_takeCount;
            }
            set
            {
                // No range check is applied. Zero, which is also the default, and negative values
                // are stored as given.
                m_takeCount = value;
            }
        }

        /// <summary>
        /// Sets the number of items to take.
        /// </summary>
        /// <param name="data">The value provided.</param>
        protected virtual void SetTakeCount(int data)
        {
            TakeCount = data;
        }

        /// <summary>
        /// Performs the specified operation.
        /// </summary>
        /// <param name="list">The input array.</param>
        /// <returns>The result of the operation applied to the array.</returns>
        protected override T[] InvokeUnary(IEnumerable<T> list)
        {
            // A count of zero or less yields an empty array, and a count larger than the input
            // yields everything. For example, TakeCount 3 on 5 items gives the first 3, and on 2
            // items gives both. ToArray evaluates the input now.
            IEnumerable<T> result = list.Take(TakeCount);
            return result.ToArray();
        }
    }
}
