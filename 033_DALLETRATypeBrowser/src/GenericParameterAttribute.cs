using System;
using DALLETRA.Common.Attributes;

namespace DALLETRA.TypeBrowser
{
	/// <summary>
	/// The <see cref="GenericParameterAttribute"/> is used to annotate generic parameters, essentially naming them and
	/// describing their use.
	/// 
	/// Programmatic constraints require the constraint-attributes (<see cref="ProgrammaticGenericParameterConstraintsAttribute"/>).
	/// </summary>
	[Serializable]
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true, AllowMultiple = true)]
	public sealed class GenericParameterAttribute : NameAndLocalizedDescriptionAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="GenericParameterAttribute"/> class.
		/// </summary>
		/// <param name="name">Programmatic name of the generic parameter.</param>
		/// <param name="resourceType">Type of the resource holding the description.</param>
		/// <param name="descriptionKey">Resource key of the description.</param>
		public GenericParameterAttribute(String name, Type resourceType, String descriptionKey) : base(name, resourceType, descriptionKey) { }

		/// <summary>
		/// Gets or sets a value indicating whether a <see cref="Type"/> when bound, is required to be serializable.
		/// </summary>
		/// <value><see langword="true"/> if [must be serializable]; otherwise, <see langword="false"/>.</value>
		public Boolean MustBeSerializable { get; set; }
	}
}
