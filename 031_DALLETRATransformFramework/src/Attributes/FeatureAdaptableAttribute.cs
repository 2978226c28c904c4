using System;
using DALLETRA.Resources;

namespace DALLETRA.TransformFramework.Attributes
{
    /// <summary>
    /// Used to mark class as adaptable to a feature interface.
    /// </summary>
    [AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct, AllowMultiple = false, Inherited = true)]
    [Serializable]
    public class FeatureAdaptableAttribute : Attribute
    {
        private string m_name;

        public FeatureAdaptableAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Name of a feature that this class implements.
        /// </summary>
        public string Name
        {
            get { return m_name; }
            private set
            {
                // Name is always trimmed, so "  Sorter " becomes "Sorter". Null or blank input
                // falls back to the resource text.
                value = (value ?? String.Empty).Trim();
                m_name = value.Length == 0 ? TextResources.FeatureAdaptableAttribute_Name_NotSpecified : value;
            }
        }
    }
}
