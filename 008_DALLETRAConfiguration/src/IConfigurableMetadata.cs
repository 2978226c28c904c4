using System;

namespace DALLETRA.Configuration
{
	/// <summary>
	///   Defines readonly metadata for a <see cref="IConfigurable"/> property.
	/// </summary>
	public interface IConfigurableMetadata
	{
		/// <summary>
		///   Gets the name of this metadata. This value should be unique amongst all metadata
		///   for a particular <see cref="ConfigurableBase"/>.
		/// </summary>
		string Name { get; }

		/// <summary>
		///   Gets the description of this metadata.
		/// </summary>
		string Description { get; }

		/// <summary>
		///   An optional <see cref="Uri"/> to some help resource or null if no help resource exists.
		/// </summary>
		Uri HelpUri { get; }

		/// <summary>
		///   Gets the type of the value contained in this metadata.
		/// </summary>
		Type Type { get; }

		/// <summary>
		///   Gets or sets the value of this metadata.
		/// </summary>
		object Value { get; set; }

		/// <summary>
		///   Gets the <see cref="IValidator"/> associated with this metadata.
		/// </summary>
		IValidator Validator { get; }
	}
}
