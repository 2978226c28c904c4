using System;
using DALLETRA.Common;

namespace DALLETRA.Filters
{
  /// <summary>
  /// Gives a filter type its localized display name and description, read from the given
  /// resource type by key.
  /// </summary>
  [Serializable]
  [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
  public sealed class FilterAttribute : Attribute
  {
    #region Fields

    private LocalizableString m_displayName = new LocalizableString();
    private LocalizableString m_description = new LocalizableString();
    private string m_descriptionKey;

    #endregion
    #region Constructors and Finalizer

    public FilterAttribute(Type resourceType, string displayNameKey)
    {
      m_displayName.ResourceType = resourceType;
      m_displayName.ResourceKey = displayNameKey;
      m_description.ResourceType = resourceType;
    }

    #endregion
    #region Properties

    public string DisplayName
    {
      get { return m_displayName.LocalizedValue; }
    }

    public string DescriptionKey
    {
      get { return m_descriptionKey; }
      set
      {
        m_descriptionKey = value;
        m_description.ResourceKey = value;
      }
    }

    /// <summary>
    /// Null when no description key was given.
    /// </summary>
    public string Description
    {
      get { return m_description.LocalizedValue; }
    }

    #endregion
  }
}
