using System;

using DALLETRA.Common;
using DALLETRA.Common.Attributes;
using DALLETRA.Filters;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.Conditionals
{
	/// <summary>
	/// Represents a component that evaluates the value of a property on incoming
	/// objects, and drives them from one of two pins depending on the outcome.
	/// </summary>
	[Feature(UserFacing = true, TemplateNameKey = "Template_PropertyTest", DescriptionKey = "Description_PropertyTest", ResourceType=typeof(TextResources))]
	[FeatureConnectorDescription("PropertyName", typeof(TextResources), "FCD_PropertyTest_PropertyName")]
	[Serializable]
	public class PropertyTest<T, U> : InOutTest<T, U>
	{
		#region PropertyName

		/// <summary>
		/// Gets or sets the name of the property to test.
		/// </summary>
		[LocalizedDescription(typeof(TextResources), "LD_PropertyTest_PropertyName")]
		[System.ComponentModel.TypeConverter(typeof(PropertyTestPropertyListingConverter))]
		[System.ComponentModel.DefaultValue("")]
		public string PropertyName
		{
			get
			{
				// The field is read once into a local, so a concurrent setter cannot make it null
				// between the check and the use.
				PropertyAccessor<T, U> accessor = m_accessor;
				return accessor == null ? string.Empty : accessor.PropertyName;
			}
			set
			{
				// A blank or whitespace name clears the accessor, and after that incoming data is
				// ignored.
				if (string.IsNullOrWhiteSpace(value))
					m_accessor = null;
				else
					m_accessor = new PropertyAccessor<T, U>(value);
			}
		}

		#endregion

		#region In()

		/// <summary>
		/// Receives input data.
		/// </summary>
		/// <param name="data">The data.</param>
		protected override void In(T data)
		{
			PropertyAccessor<T, U> accessor = m_accessor;
			// Null data and an unset property produce no output at all, not even on the "False"
			// socket.
			if (accessor != null && data != null)
			{
				bool result = false;
				U propertyValue = default(U);
				try
				{
					propertyValue = accessor.GetFunc(data);
				}
				catch (Exception ex)
				{
					// If Throw returns, evaluation goes on with default(U), and that value is
					// passed through the filter.
					Throw(string.Format(TextResources.ErrMsg_GetPropertyValueFailed, accessor.PropertyName), ex, true);
				}

				result = PassesFilter(propertyValue);

				TriggerOutputs(data, result);
			}
		}

		#endregion

		#region PropertyTest() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		public PropertyTest() { }

		#endregion

		#region PropertyTest() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		public PropertyTest(string name) : base(name) { }

		#endregion

		#region PropertyTest() (constructor)

		/// <summary>
		/// Initializes an instance of this class.
		/// </summary>
		/// <param name="name">Optional; the name of the feature.</param>
		/// <param name="filter">Optional; the filter that will be in use by default.</param>
		/// <exception cref="DALLETRA.TransformFramework.Server.Validators.NonEmptyStringException">name is not <c>null</c> and is an empty string or only contains whitespace.</exception>
		public PropertyTest(string name, IFilter<U> filter) : base(name, filter) { }

		#endregion

		#region Data members

		private PropertyAccessor<T, U> m_accessor;
		#endregion
	}
}
