/*
 * Attribute that gives each concrete operand class a display name that can be localised. It stores
 * a resource type and key and resolves the value each time DisplayName is read.
 */
using System;

using DALLETRA.Common;

namespace DALLETRA.MathExpressions {
    /// <summary>
    /// Inherited = false means a subclass of a marked class gets no display name unless it carries
    /// its own attribute.
    /// </summary>
    [Serializable()]
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class OperandAttribute : Attribute {
        private LocalizableString m_operandName;

        public OperandAttribute(Type resourceType, string categoryKey) {
            m_operandName = new LocalizableString() { ResourceType = resourceType, ResourceKey = categoryKey };
        }

        public string DisplayName {
            get { return m_operandName.LocalizedValue; }
        }
    }
}
