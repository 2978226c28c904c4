/*
 * Resolves a string by reading a public static string property on ResourceType, named by
 * ResourceKey, and falls back to the key itself when that lookup can't succeed. The reflection
 * lookup runs once and its outcome is kept as a delegate. Changing either setter clears that
 * delegate, so the next read rebuilds it from the current pair.
 */
using System;

namespace DALLETRA.Common
{
    [Serializable]
    public sealed class LocalizableString
    {
        #region Fields

        private string m_resourceKey;
        private Type m_resourceType;
        /// <summary>
        /// This field is not serialized, so a deserialized instance rebuilds the delegate on its
        /// first read.
        /// </summary>
        [NonSerialized]
        private Func<string> m_cachedResult;

        #endregion

        #region Constructors

        public LocalizableString()
        {
        }
        #endregion

        #region Properties
        public string ResourceKey
        {
            get
            {
                return this.m_resourceKey;
            }
            set
            {
                // Only a real change clears the cache; assigning the same value keeps the resolved
                // delegate.
                if (this.m_resourceKey != value)
                {
                    this.ClearCache();
                    this.m_resourceKey = value;
                }
            }
        }

        public string LocalizedValue
        {
            get
            {
                return this.GetLocalizedValue();
            }
        }

        public Type ResourceType
        {
            get
            {
                return this.m_resourceType;
            }
            set
            {
                if (this.m_resourceType != value)
                {
                    this.ClearCache();
                    this.m_resourceType = value;
                }
            }
        }

        #endregion

        #region Helpers

        private string GetLocalizedValue()
        {
            if (this.m_cachedResult == null)
            {
                if (this.m_resourceKey == null || this.m_resourceType == null)
                {
                    // With either part missing, the key is returned as is, which is null when the
                    // key is unset.
                    this.m_cachedResult = () =>
                    {
                        return this.m_resourceKey;
                    };
                }
                else
                {
                    var property = this.m_resourceType.GetProperty(this.m_resourceKey);
                    if (property == null || property.PropertyType != typeof(string))
                    {
                        this.m_cachedResult = () => { return this.m_resourceKey; };
                    }
                    else
                    {
                        var getMethod = property.GetGetMethod();
                        // A property whose getter is missing, not public or not static also falls
                        // back to the key.
                        if (getMethod == null || !getMethod.IsPublic || !getMethod.IsStatic)
                        {
                            this.m_cachedResult = () => { return this.m_resourceKey; };
                        }
                        else
                        {
                            // The property is read again on every call, so only the reflection
                            // lookup is cached, not the string itself.
                            this.m_cachedResult = () =>
                            {
                                return (string)property.GetValue(null, null);
                            };
                        }
                    }
                }
            }

            return this.m_cachedResult();
        }

        private void ClearCache()
        {
            this.m_cachedResult = null;
        }

        #endregion
        
    }
}
