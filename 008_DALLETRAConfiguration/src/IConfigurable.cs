namespace DALLETRA.Configuration
{
	/// <summary>
	///   Defines a class that can be configured via the .NET framework
	///   configuration mechanisms.
	/// </summary>
	public interface IConfigurable
	{
		/// <summary>
		///   Gets the unique <see cref="string"/> key for this <see cref="IConfigurable"/>.
		/// </summary>
		string Key { get; }

		/// <summary>
		///   Gets the description for this <see cref="IConfigurable"/>.
		/// </summary>
		string Description { get; }

		/// <summary>
		///   Gets a <see cref="bool"/> value indicating if this <see cref="IConfigurable"/> is configured correctly.
		/// </summary>
		/// <returns> True if this <see cref="IConfigurable"/> is configured correctly, false otherwise. </returns>
		bool IsConfigured();

		/// <summary>
		///   Gets the <see cref="IConfigurableMetadata"/> for all the properties of this
		///   <see cref="IConfigurable"/> that can be configured.
		/// </summary>
		/// <returns>
		///   All the metadata describing each of the properties of this <see cref="IConfigurable"/>
		///   that can be configured.
		/// </returns>
		IConfigurableMetadata[] GetMetadata();

		/// <summary>
		///   Sets the property value of the property whose name matches the given value
		///   for this <see cref="IConfigurable"/>.
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		///   The property does not exist on the <see cref="IConfigurable"/>.
		/// </exception>
		/// <param name="name"> The name of the property to set the value to. </param>
		/// <param name="value"> The value to set the property to. </param>
		void SetValue(string name, object value);

		/// <summary>
		///   Saves the configured data.
		/// </summary>
		void Save();
	}
}
