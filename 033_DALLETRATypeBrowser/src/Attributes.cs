using System;
using System.Linq;
using F = System.Reflection.BindingFlags;
using DALLETRA.Common;
using DALLETRA.Common.Attributes;

namespace DALLETRA.TypeBrowser
{
	/// <summary>
	/// Indicates those generic parameter constraints that are necessarily programmatic. 
	/// Derived attributes decide whether a candidate type may be used as the type argument
	/// for one of the named generic parameters.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = true)]
	public abstract class ProgrammaticGenericParameterConstraintsAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProgrammaticGenericParameterConstraintsAttribute"/> class.
		/// </summary>
		/// <param name="genericParameterNames">The generic parameter names.</param>
		protected ProgrammaticGenericParameterConstraintsAttribute(params String[] genericParameterNames)
		{
			// The array is kept as passed, with no copy; params with no arguments gives an empty
			// array, which makes the attribute constrain nothing.
			this.GenericParameterNames = genericParameterNames;
		}

		/// <summary>
		/// Gets the generic parameter names.
		/// </summary>
		/// <value>The generic parameter names.</value>
		protected String[] GenericParameterNames { get; private set; }

		/// <summary>
		/// Determines whether the specified candidate is eligible for the generic parameter constraints specified in the attribute application -- assuming, that
		/// is, that this attribute has the correct name for the parameter. Parameters not named by this attribute are always eligible.
		/// </summary>
		/// <param name="candidate">The potential type argument candidate.</param>
		/// <param name="genericParameterName">Name of the generic parameter.</param>
		/// <returns>If eligible, then <see langword="true"/>, otherwise <see langword="false"/>.</returns>
		public Boolean IsEligible(Type candidate, String genericParameterName)
		{
			// Read once into a local so the null check and Contains both test the same array.
			var definedParameters = this.GenericParameterNames;
			// A null or empty name list constrains nothing, so every candidate passes;
			// IsEligibleInternal runs only when genericParameterName is in the list, which is
			// matched by exact, case-sensitive string equality. For example, names {"TKey"} with
			// "TValue" return true without consulting the derived rule.
			return !(definedParameters != null && definedParameters.Contains(genericParameterName)) || this.IsEligibleInternal(candidate, genericParameterName);
		}

		/// <summary>
		/// Determines whether the specified candidate is eligible for the generic parameter constraints.
		/// </summary>
		/// <param name="candidate">The potential type argument candidate.</param>
		/// <param name="genericParameterName">Name of the generic parameter.</param>
		/// <returns>If eligible, then <see langword="true"/>, otherwise <see langword="false"/>.</returns>
		protected abstract Boolean IsEligibleInternal(Type candidate, String genericParameterName);
	}

	/// <summary>
	/// Assigns a localized category to a type. Types can be categorised multiple times.
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate, Inherited = true, AllowMultiple = true)]
	public class CategorisedTypeAttribute : Attribute
	{
		/// <summary>
		/// Because the attribute is [Serializable], LocalizableString must also be serializable for
		/// the attribute to serialize.
		/// </summary>
		private LocalizableString m_category;
		/// <summary>
		/// Default constructor.
		/// </summary>
		/// <param name="resourceType">Type of the resource exposed by the <see cref="LocalizableString.ResourceType"/> property.</param>
		/// <param name="categoryKey">Name of the category resource.</param>
		public CategorisedTypeAttribute(Type resourceType, string categoryKey)
		{
			// The resource key is stored, not resolved here; the lookup runs each time Category is
			// read.
			this.m_category = new LocalizableString { ResourceType = resourceType, ResourceKey = categoryKey };
		}

		/// <summary>
		/// Gets the category.
		/// </summary>
		/// <value>The category.</value>
		public String Category { get { return this.m_category.LocalizedValue; } }
	}
}
