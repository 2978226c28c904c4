/*
 * Drops a configurable number of leading items from an incoming sequence and returns the rest as
 * an array. The count comes from the SkipCount property, which can be set by the SkipCount plug or
 * directly as a property. InvokeUnary is the base class's override point.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DALLETRA.Common.Attributes;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.Collections
{
    [Serializable]
    [FeatureConnectorDescription("SkipCount", typeof(TextResources), "FCD_EnumerableSkip_SkipCount")]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true,
        TemplateNameKey = "Template_EnumerableSkip",
        DescriptionKey = "Description_EnumerableSkip")]
    [FeatureCategory(typeof(TextResources), "Category_Collections")]
    public class EnumerableSkip<T> : UnaryEnumerableBase<T>
    {
        #region Fields

        private int m_skipCount;

        #endregion


        public EnumerableSkip()
        {
        }

        public EnumerableSkip(string name) : base(name)
        {
        }


        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();

            // Values arriving on this plug go through SetSkipCount, so a subclass can override it
            // to intercept or adjust the count.
            AddPlug<int>("SkipCount", SetSkipCount);
        }


        [DefaultValue(0)]
        [LocalizedCategory(typeof (TextResources), "Category_Operation")]
        [LocalizedDescription(typeof(TextResources), "LD_EnumerableSkip_SkipCount")]
        public int SkipCount
        {
            get { return m_skipCount; }
            set { m_skipCount = value; }
        }

        protected virtual void SetSkipCount(int data)
        {
            SkipCount = data;
        }


        /// <summary>
        /// A count of 0 or less returns every item, and a count at or past the length returns an
        /// empty array. For example, [a, b, c, d] with SkipCount 2 gives [c, d]. ToArray evaluates
        /// the skip immediately, so changing SkipCount later does not alter a result already
        /// returned.
        /// </summary>
        protected override T[] InvokeUnary(IEnumerable<T> list)
        {
            IEnumerable<T> skip = list.Skip(SkipCount);
            return skip.ToArray();
        }
    }
}
