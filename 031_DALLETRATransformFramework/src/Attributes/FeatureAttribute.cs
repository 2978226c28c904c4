using System;
using System.Linq;
using DALLETRA.Common;

namespace DALLETRA.TransformFramework.Attributes
{
	/// <summary>
	/// Defines the feature description for a feature. The following provides a suitable
	/// example of usage:
	/// <code>
	/// [Feature(ResourceType = typeof(Resources.TextResources),
	/// 	DescriptionKey = "FeatureDescription_LeafFeature",
	/// 	TemplateNameKey = "LibraryTemplateName_LeafFeature",
	///		TagKeys=new string[]{"OpenGl","Feature3D"})]
	/// public class LeafFeature
	///	 {
	///	 }
	/// </code>
	/// </summary>
	[Serializable, AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public sealed class FeatureAttribute : Attribute
	{
		#region Private members

		/// <summary>
		/// Defines a read-only <see cref="LocalizableString"/> for the TemplateName of a Feature.
		/// </summary>
		private LocalizableString m_templateName = new LocalizableString();
		
		/// <summary>
		/// Stores the invariant key for getting the localized template name for a Feature.
		/// </summary>
		private string m_templateNameKey;

		/// <summary>
		/// Defines a read-only <see cref="LocalizableString"/> for the Description of a
		/// Feature.
		/// </summary>
		private LocalizableString m_description = new LocalizableString();

		/// <summary>
		/// Stores the invariant key for getting the localized description for a Feature.
		/// </summary>
		private string m_descriptionKey;

		/// <summary>
		/// Defines read-only <see cref="LocalizableString"/>s for the Tags of a
		/// Feature.
		/// </summary>
		private LocalizableString[] m_tags;
		
		/// <summary>
		/// Stores the invariant keys for getting the localized tags for a Feature.
		/// </summary>
		private string[] m_tagKeys;

		/// <summary>
		/// Stores the resource type used by the FeatureAttribute to localize resources.
		/// </summary>
		private Type m_resourceType;

		#endregion // Private members

		/// <summary>
		/// Creates a new instance of the <see cref="FeatureAttribute"/>.
		/// </summary>
		public FeatureAttribute()
		{
		}

		/// <summary>
		/// Gets/sets the type of resource to use for localization of the TemplateName, Description and
		/// Tags.
		/// </summary>
		public Type ResourceType
		{
			get
			{
				return m_resourceType;
			}

			set
			{
				// The resource type is pushed into every localizable string so that setting it
				// after the keys still takes effect; attribute named arguments may be applied in
				// any order.
				m_resourceType = value;
				m_templateName.ResourceType = value;
				m_description.ResourceType = value;
				SetTagResourceTypes(value);
			}
		}

		/// <summary>
		/// Only tags that already exist are updated; tags created later pick up the current
		/// ResourceType in CreateLocalizableTagStrings.
		/// </summary>
		private void SetTagResourceTypes(Type value)
		{
			if (m_tags != null)
			{
				foreach (LocalizableString localizableTag in m_tags)
				{
					localizableTag.ResourceType = value;
				}
			}
		}

		/// <summary>
		/// Gets/sets the key to use to provide the localized TemplateName from the specified
		/// ResourceType.
		/// </summary>
		public string TemplateNameKey
		{
			get
			{
				return m_templateNameKey;
			}
			set
			{
				m_templateNameKey = value;
				m_templateName.ResourceKey = value;
			}
		}

		/// <summary>
		/// Gets the localized TemplateName.
		/// </summary>
		public string TemplateName
		{
			get
			{
				// No null fallback here, unlike Description, so this may return null when no key
				// or resource is set.
				return m_templateName.LocalizedValue;
			}
		}

		/// <summary>
		/// Gets/sets the key to use to provide the localized Description from the specified ResourceType.
		/// </summary>
		public string DescriptionKey
		{
			get 
			{ 
				return m_descriptionKey;
			}
			set
			{
				m_descriptionKey = value;
				m_description.ResourceKey = value; 
			} 
		}

		/// <summary>
		/// Gets the localized Description, or an empty string if there is none.
		/// </summary>
		public string Description
		{
			get
			{
				return m_description.LocalizedValue ?? string.Empty;
			}
		}

		/// <summary>
		/// Gets/sets a value that indicates whether the feature has user facing functionality.
		/// </summary>
		public bool UserFacing { get; set; }

		/// <summary>
		/// Gets/sets the keys to use to provide the localized Tags from the specified ResourceType.
		/// </summary>
		public string[] TagKeys
		{
			get
			{
				return m_tagKeys;
			}
			set
			{
				m_tagKeys = value;
				CreateLocalizableTagStrings(value);
			}
		}

		/// <summary>
		/// Gets the localized Tags, or <b>null</b> if no tag keys have been set.
		/// </summary>
		public string[] Tags
		{
			get
			{
				if (m_tags != null)
				{
					// A fresh array is built on each read, so modifying the result does not alter
					// the stored tags.
					return m_tags.Select((t) => t.LocalizedValue).ToArray();
				}
				else
				{
					return null;
				}
			}
		}

		#region Private methods

		/// <summary>
		/// Each assignment replaces the whole tag set; a null key array clears the tags so Tags
		/// returns null.
		/// </summary>
		private void CreateLocalizableTagStrings(string[] tagKeys)
		{
			if (tagKeys == null)
			{
				m_tags = null;
				return;
			}

			m_tags = new LocalizableString[tagKeys.Length];
			for (int i = 0; i < tagKeys.Length; i++)
			{
				// ResourceType is read at creation time, so tags get whatever type has been set so
				// far, and later changes are applied by SetTagResourceTypes.
				m_tags[i] = new LocalizableString(){ResourceType = ResourceType, ResourceKey = tagKeys[i]};
			}
		}
		#endregion // Private methods
	}
}
