/*
 * Marks interrupt behaviour classes and, for user-facing ones, carries a display name and
 * description taken from resource keys. One per class, not inherited.
 */
using System;
using DALLETRA.Common;


namespace DALLETRA.TransformFramework.InterruptBehaviours
{

    [Serializable]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class InterruptBehaviourAttribute : Attribute
    {

        private LocalizableString m_displayName;
        private LocalizableString m_description;

        #region Constructors

        /// <summary>
        /// Non-user-facing form: no resource type or keys are set.
        /// </summary>
        public InterruptBehaviourAttribute()
        {
            UserFacing = false;
        }

        /// <summary>
        /// User-facing form: both strings share the resource type and differ only by key.
        /// </summary>
        public InterruptBehaviourAttribute(Type resourceType, string displayNameKey, string descriptionKey)
        {
            UserFacing = true;
            m_displayName = new LocalizableString() { ResourceType = resourceType, ResourceKey = displayNameKey };
            m_description = new LocalizableString() { ResourceType = resourceType, ResourceKey = descriptionKey };
        }
        #endregion Constructors


        /// <summary>
        /// Settable by named argument, as ConditionalPauseBehaviour does with UserFacing=false.
        /// </summary>
        public bool UserFacing { get; set; }

        public string DisplayName
        {
            get
            {
                return m_displayName.LocalizedValue;
            }
        }

        public string Description
        {
            get
            {
                return m_description.LocalizedValue;
            }
        }

    }

}
