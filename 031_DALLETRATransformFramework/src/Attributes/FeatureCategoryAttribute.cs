using System;
using DALLETRA.Common;
using DALLETRA.TransformFramework.Attributes;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Attributes
{
    /// <summary>
    /// Identifies the category name for a feature.
    /// </summary>
    [Serializable]
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
    public sealed class FeatureCategoryAttribute : Attribute
    {
        /// <summary>
        /// Defines the name of the default feature category.
        /// </summary>
        public static readonly string DefaultCategoryName = TextResources.Category_Miscellaneous;

        /// <summary>
        /// Defines a new <see cref="FeatureCategoryAttribute"/>.
        /// </summary>
        /// <param name="resourceType">The type of resource containing the resource string.</param>
        /// <param name="categoryKey">The key for obtaining the resource string from the provided type.</param>
        /// <remarks>
        /// A <see cref="MissingManifestResourceException"/> will be thrown if the localised string cannot be located.
        /// </remarks>
        public FeatureCategoryAttribute(Type resourceType, string categoryKey)
        {
            // The resource type and key are only stored here. The lookup happens through
            // LocalizedValue each time CategoryName is read, so a missing resource is reported on
            // read, not when the attribute is built.
            m_categoryName = new LocalizableString
            {
                ResourceType = resourceType,
                ResourceKey = categoryKey
            };
        }

        /// <summary>
        /// Gets the name of the category to which a feature belongs.
        /// </summary>
        public string CategoryName
        {
            // The value is resolved on every read, so it is not cached in this attribute.
            get { return m_categoryName.LocalizedValue; }
        }

        private LocalizableString m_categoryName;
    }
}
