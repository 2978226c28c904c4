/*
 * Lets a class or struct carry a user-interface name looked up from a resource type by key. The
 * constructor wraps the type and key pair in a LocalizableString, and DisplayName asks it for the
 * resolved text on every read.
 */
using System;
using DALLETRA.Common;
using System.Xml.Serialization;


namespace DALLETRA.Common.Attributes
{
    [Serializable]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct,
        Inherited = false, AllowMultiple = false)]
    public class LocalizedTypeNameAttribute : Attribute
    {
        #region Fields

        private LocalizableString m_displayName;

        #endregion

        #region Constructors

        public LocalizedTypeNameAttribute(Type resourceType, string displayNameKey)
        {
            this.m_displayName = new LocalizableString()
            {
                ResourceType = resourceType,
                ResourceKey = displayNameKey,
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name for the type that can be displayed on a
        /// user interface.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // When no matching public static string property exists, this returns the key
                // itself.
                return this.m_displayName.LocalizedValue;
            }
        }

        #endregion
    }
}
