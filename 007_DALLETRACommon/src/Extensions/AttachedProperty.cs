/*
 * A serializable record of one attached property of type T on a target object. The target
 * reference is not serialized. Instead, just before serialization the current value is copied from
 * AttachedProperties into m_value, so a deserialized instance can write it onto a new object
 * through RestoreValue.
 */
using System;
using System.Runtime.Serialization;

namespace DALLETRA.Common.Extensions
{
    [Serializable]
    internal sealed class AttachedProperty<T> : AttachedProperty
    {
        [NonSerialized]
        private object m_target;
        private T m_value;
        private bool m_valueSet;

        public AttachedProperty(object target, string name)
            : base(name)
        {
            m_target = target;
        }

        public override Type Type
        {
            get { return typeof(T); }
        }

        [OnSerializing]
        private void OnSerializing(StreamingContext context)
        {
            // m_valueSet stays false if the value was cleared from the target by the time
            // serialization starts.
            m_valueSet = TryGetValue(m_target, out m_value);
        }

        private bool TryGetValue(object obj, out T value)
        {
            return AttachedProperties.TryGetValue(obj, Name, out value);
        }

        /// <summary>
        /// Checks the runtime type of the stored value, or T when the value is null. It is false
        /// when there is no target, as after deserialization, or no value.
        /// </summary>
        public override bool IsSerializable
        {
            get
            {
                var isSerializable = false;
                var obj = m_target;
                if (obj != null)
                {
                    T value;
                    var found = AttachedProperties.TryGetValue(obj, Name, out value);
                    if (found)
                    {
                        isSerializable = value == null ? typeof(T).IsSerializable : value.GetType().IsSerializable;
                    }
                }
                return isSerializable;
            }
        }

        public override void RestoreValue(object target)
        {
            // Prefers the captured snapshot. Otherwise it reads the live value from the original
            // target, if there is one.
            if (m_valueSet || (m_target != null && TryGetValue(m_target, out m_value)))
            {
                AttachedProperties.SetValue(target, Name, m_value);
            }
        }
    }
}
