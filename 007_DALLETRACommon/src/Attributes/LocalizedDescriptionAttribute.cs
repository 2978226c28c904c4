using System;
using System.ComponentModel;

namespace DALLETRA.Common.Attributes
{
    /// <summary>
    /// A value attribute which can provide a localised, culture-sensitive description for the enumerated value.
    /// </summary>
    /// <remarks>
    /// The attribute sets its description based on the current UI culture of the current thread, which must not be changed at all, even temporarily, else the description will be wrong.
    /// </remarks>
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// The description for the value.
        /// </summary>
        private LocalizableString m_description;

        /// <summary>
        /// Creates a new instance of the description attribute.
        /// </summary>
        /// <param name="resourceType">A resource type which provides the description as a string resource with the given key.</param>
        /// <param name="descriptionKey">The template key for the description.  This template key can include {0} as a place-holder for the value.</param>
        public LocalizedDescriptionAttribute(Type resourceType, string descriptionKey)
            : base(descriptionKey)
        {
            // The key goes to the base too, yet Description is overridden, so the looked-up text
            // is what callers get.
            m_description = new LocalizableString
            {
                ResourceType = resourceType,
                ResourceKey = descriptionKey
            };            
        }

        /// <inheritdoc />
        public override string Description
        {
            get { return m_description.LocalizedValue; }
        }
    }
}
