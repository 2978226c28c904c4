/*
 * A property-grid category attribute whose display text is looked up in resourceType under
 * categoryKey. The raw key is passed to the base as the category, and GetLocalizedString ignores
 * its argument.
 */
using System;
using System.ComponentModel;

namespace DALLETRA.Common.Attributes
{
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        private LocalizableString m_category;

        public LocalizedCategoryAttribute(Type resourceType, string categoryKey)
            : base(categoryKey)
        {
            m_category = new LocalizableString()
            {
                ResourceType = resourceType,
                ResourceKey = categoryKey
            };
        }

        protected override string GetLocalizedString(string value)
        {
            return m_category.LocalizedValue;
        }
    }
}
