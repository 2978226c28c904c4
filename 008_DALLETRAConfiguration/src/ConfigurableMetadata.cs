using System;
using DALLETRA.Common;
using DALLETRA.Extensions;

namespace DALLETRA.Configuration
{
	/// <summary>
	///   Default <see cref="IConfigurableMetadata"/> implementation.
	/// </summary>
	public sealed class ConfigurableMetadata : IConfigurableMetadata
	{
		private object m_value;

		/// <summary>
		///   Constructs a new <see cref="ConfigurableMetadata"/> instance.
		/// </summary>
		/// <param name="name"> The name of this metadata. </param>
		/// <param name="type"> The type of this metadata's value. </param>
		/// <param name="validator"> An implementation of <see cref="IValidator"/>. </param>
		public ConfigurableMetadata(string name, Type type, IValidator validator)
			: this(name, type, validator, null, null)
		{
		}

		/// <summary>
		///   Constructs a new <see cref="ConfigurableMetadata"/> instance.
		/// </summary>
		/// <param name="name"> The name of this metadata. </param>
		/// <param name="type"> The type of this metadata's value. </param>
		/// <param name="validator"> An implementation of <see cref="IValidator"/>. </param>
		/// <param name="description">
		///   An optional description of this metadata, or null if no description exists.
		/// </param>
		/// <param name="helpUri">
		///   An optional help <see cref="Uri"/> of this metadata, or null if no help <see cref="Uri"/> exists.
		/// </param>
		public ConfigurableMetadata(string name, Type type, IValidator validator, string description, Uri helpUri)
		{
			// Description, help URI and validator may be null. A null validator means every value
			// is valid.
			ArgumentValidator.CheckForNullReference(name, "name");
			ArgumentValidator.CheckForNullReference(type, "type");

			Name = name;
			Description = description;
			HelpUri = helpUri;
			Type = type;
			Validator = validator;
		}

		/// <summary>
		///   Gets the name of this metadata. This value should be unique amongst all metadata
		///   for a particular <see cref="ConfigurableBase"/>.
		/// </summary>
		public string Name
		{
			get;
			private set;
		}

		/// <summary>
		///   Gets the description of this metadata.
		/// </summary>
		public string Description
		{
			get;
			private set;
		}

		/// <summary>
		///   An optional <see cref="Uri"/> to some help resource or null if no help resource exists.
		/// </summary>
		public Uri HelpUri
		{
			get;
			private set;
		}

		/// <summary>
		///   Gets the type of the value contained in this metadata.
		/// </summary>
		public Type Type
		{
			get;
			private set;
		}

		/// <summary>
		///   Gets the <see cref="IValidator"/> associated with this metadata.
		/// </summary>
		public IValidator Validator
		{
			get;
			private set;
		}

		/// <summary>
		///   Gets or sets the value of this metadata.
		/// </summary>
		public object Value
		{
			get
			{
				return m_value;
			}
			set
			{
				// The type is checked on every assignment, so Value can never hold an object that
				// does not match Type. Any exception is thrown before m_value is changed.
				if (!value.IsValueOfType(Type))
				{
					throw new ArgumentException("The supplied value is not of the correct type.");
				}

				m_value = value;
			}
		}
	}
}
