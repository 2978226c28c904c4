using System;

namespace DALLETRA.Common.Attributes
{
    /// <summary>
    /// A value attribute which can provide a name and localised, culture-sensitive description for the enumerated value.
    /// </summary>
    /// <remarks>
    /// The attribute sets its description based on the current UI culture of the current thread, which must not be changed at all, even temporarily, else the description will be wrong.
    /// </remarks>
    [Serializable]    
    public abstract class NameAndLocalizedDescriptionAttribute : Attribute
    {
        /// <summary>
        /// A localisable string wrapper for the description.
        /// </summary>
        private LocalizableString m_description;

        /// <summary>
        /// Creates a new instance of a name and localised description attribute.
        /// </summary>
        /// <param name="name">The name being given to the attribute.</param>
        /// <param name="resourceType">A resource type which provides the description as a string resource with the given key.</param>
        /// <param name="descriptionKey">The template key for the description.  This template key should support the string.Format method.</param>
        protected NameAndLocalizedDescriptionAttribute(string name, Type resourceType, string descriptionKey)
        {
            Name = name;

            // The resource is looked up on every read of Description, so the text follows the
            // culture in force at that moment.
            m_description = new LocalizableString
            {
                ResourceType = resourceType,
                ResourceKey = descriptionKey
            };
        }

        /// <summary>
        /// Gets the name being applied to the concern.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the description of the value.
        /// </summary>
        public String Description
        {
            get { return m_description.LocalizedValue; }
        }
    }
}
