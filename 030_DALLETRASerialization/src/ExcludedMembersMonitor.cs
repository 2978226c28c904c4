using System;
using System.Collections.Generic;
using System.Reflection;

namespace DALLETRA.Serialization
{
    /// <summary>
    /// Decides which public members stay out of a state signature whatever their attributes say:
    /// fields that are not serialized, and members holding delegates, which refer to whatever
    /// happens to listen in this process rather than to the object's state.
    /// </summary>
    internal sealed class ExcludedMembersMonitor
    {
        public bool IsExcluded(MemberInfo member)
        {
            bool excluded;
            if (!m_excluded.TryGetValue(member, out excluded))
            {
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                var memberType = field != null ? field.FieldType : property != null ? property.PropertyType : null;

                excluded = (field != null && field.IsNotSerialized)
                    || (memberType != null && typeof(Delegate).IsAssignableFrom(memberType));
                m_excluded[member] = excluded;
            }
            return excluded;
        }

        private Dictionary<MemberInfo, bool> m_excluded = new Dictionary<MemberInfo, bool>();
    }
}
