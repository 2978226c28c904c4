using System;

namespace DALLETRA.Common.Extensions
{
    /// <summary>
    /// A named attached property of an object, independent of its value type.
    /// </summary>
    [Serializable]
    public abstract class AttachedProperty
    {
        private readonly string m_name;

        protected AttachedProperty(string name)
        {
            m_name = name;
        }

        /// <summary>
        /// Gets the name of the attached property.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// Gets the value type of the attached property.
        /// </summary>
        public abstract Type Type { get; }

        /// <summary>
        /// Gets whether the attached property's current value can be serialized.
        /// </summary>
        public abstract bool IsSerializable { get; }

        /// <summary>
        /// Sets the attached property's value on the given target.
        /// </summary>
        public abstract void RestoreValue(object target);
    }
}
