using System;
using System.Collections.Generic;
using System.Linq;
using DALLETRA.Extensions;
using DALLETRA.Serialization;
using System.Runtime.Serialization;
using DALLETRA.Configuration.Properties;

namespace DALLETRA.Configuration
{
	/// <summary>
	///   A base class for an implementation of <see cref="IConfigurable"/>.
	/// </summary>
	/// <remarks>
	///   This class implements a mechanism to persist and retrieve configuration data automatically,
	///   where the configured values are persisted to disk. The developer should not have to deal
	///   with retrieving the data from disk, since that is managed internally by this class.
	/// </remarks>
	[Serializable]
	public abstract class ConfigurableBase : IConfigurable
	{
		/// <summary>
		/// Holds every configurable's values, keyed by Key and then by property name, and is shared
		/// by all instances in the process.
		/// </summary>
		private static Dictionary<string, Dictionary<string, object>> s_settings;
		private bool m_isConfigured;

		/// <summary>
		/// Metadata is rebuilt from GetMetadataInternal after deserialization rather than sent with
		/// the object.
		/// </summary>
		[NonSerialized]
		private IConfigurableMetadata[] m_metadata;

		/// <summary>
		/// Set only while the object is being serialized for remoting, so the copy received by the
		/// other process carries true and never hands out stored values.
		/// </summary>
		private bool m_isRemoted;

		/// <summary>
		///   Gets the description for this <see cref="IConfigurable"/>.
		/// </summary>
		public abstract string Description { get; }

		/// <summary>
		///   When implemented in a derived class, this method gets
		///   the <see cref="IConfigurableMetadata"/> for this <see cref="IConfigurable"/>.
		/// </summary>
		/// <returns> The metadata for this <see cref="IConfigurable"/>. </returns>
		protected abstract IConfigurableMetadata[] GetMetadataInternal();

		/// <summary>
		///   When implemented in a derived class, this method causes all persisted property values
		///   that this <see cref="IConfigurable"/> uses to be saved for remoting.
		/// </summary>
		protected abstract void PersistValuesForRemoting();

		/// <summary>
		///   When implemented in a derived class, this method clears all persisted property values
		///   saved for remoting.
		/// </summary>
		/// <remarks>
		///   This method is called after <see cref="PersistValuesForRemoting"/> during serialization.
		/// </remarks>
		protected abstract void ClearPersistedRemotingValues();

		static ConfigurableBase()
		{
			// Runs once per process before any configurable is used, so s_settings is never null
			// by the time an instance reads or writes it.
			Load();
		}

		private static void Load()
		{
			var data = Settings.Default.ConfigurableDataDictionary;
				
			if (data != null)
			{
				try
				{
					// Unreadable or incompatible stored data is discarded and the settings start
					// empty rather than failing the type initializer.
					s_settings = SerializationUtil.DeserializeFromBytes<Dictionary<string, Dictionary<string, object>>>(
						(byte[]) data, new StreamingContext(StreamingContextStates.Persistence));
				}
				catch
				{
				}
			}

			// Covers both the case with no saved data and a failed deserialization.
			if (s_settings == null)
			{
				s_settings = new Dictionary<string, Dictionary<string, object>>();
			}
		}

		/// <summary>
		///   Constructs a new <see cref="ConfigurableBase"/> instance.
		/// </summary>
		protected ConfigurableBase()
		{
		}

		/// <summary>
		///   Gets the unique <see cref="string"/> key for this <see cref="IConfigurable"/>.
		///   By default, this is set to the type name of this <see cref="IConfigurable"/>.
		/// </summary>
		public virtual string Key
		{
			get
			{
				// Two configurable types with the same short name share one value set unless one
				// of them overrides Key.
				return GetType().Name;
			}
		}

		/// <summary>
		///   Gets a <see cref="bool"/> value indicating if this <see cref="IConfigurable"/> is configured correctly.
		/// </summary>
		/// <returns> True if this <see cref="IConfigurable"/> is configured correctly, false otherwise. </returns>
		public virtual bool IsConfigured()
		{
			bool isConfigured;

			// A remoted copy cannot read the sender's values, so it reports the result captured
			// when it was serialized.
			if (m_isRemoted)
			{
				isConfigured = m_isConfigured;
			}
			else
			{
				isConfigured = true;

				foreach (var metadata in GetUpdatedMetadata())
				{
					var validator = metadata.Validator;
					// Metadata with no validator always counts as valid, and an empty metadata
					// array counts as configured.
					isConfigured = isConfigured && (validator == null || validator.IsValid(metadata.Value));
				}
			}

			return isConfigured;
		}

		/// <summary>
		///   Gets the <see cref="IConfigurableMetadata"/> for all the properties of this
		///   <see cref="IConfigurable"/> that can be configured.
		/// </summary>
		/// <remarks>
		///   This method can return a cached version of the metadata. Be sure to call
		///   <see cref="GetUpdatedMetadata"/> when required to get an updated version of the metadata values.
		/// </remarks>
		/// <returns>
		///   All the metadata describing each of the properties of this <see cref="IConfigurable"/>
		///   that can be configured.
		/// </returns>
		public IConfigurableMetadata[] GetMetadata()
		{
			var metadata = GetCachedMetadata();
			// Refreshes values in place, so arrays returned by earlier calls see the new values
			// too.
			UpdateMetadataValues(metadata);
			return metadata;
		}

		private IConfigurableMetadata[] GetCachedMetadata()
		{
			if (m_metadata == null)
			{
				m_metadata = GetMetadataInternal();
			}

			return m_metadata;
		}

		private IConfigurableMetadata[] GetUpdatedMetadata()
		{
			var metadata = GetCachedMetadata();
			UpdateMetadataValues(metadata);
			return metadata;
		}

		private void UpdateMetadataValues(IEnumerable<IConfigurableMetadata> metadata)
		{
			var propertyValueSet = GetPropertyValueSet();

			foreach (var configurableMetadata in metadata)
			{
				var type = configurableMetadata.Type;

				object value;
				// A stored value whose type no longer matches the metadata, for example after a
				// property's type has changed, is replaced by the type's default value, and the
				// stored value is left unchanged.
				if (propertyValueSet.TryGetValue(configurableMetadata.Name, out value) && value.IsValueOfType(type))
				{
					configurableMetadata.Value = value;
				}
				else
				{
					configurableMetadata.Value = type.GetDefaultValue();
				}
			}
		}

		/// <summary>
		///   Sets the property value of the property whose name matches the given value
		///   for this <see cref="IConfigurable"/>.
		/// </summary>
		/// <remarks>
		///  This property will validate the given value against the <see cref="IConfigurableMetadata"/>
		///   for this <see cref="IConfigurable"/>. If the supplied value is of a wrong type or of a value
		///   that the corresponding <see cref="IConfigurableMetadata"/> rejects during validation, an exception
		///   is thrown and this <see cref="IConfigurable"/> will remain unchanged.
		/// </remarks>
		/// <exception cref="InvalidOperationException">
		///   The supplied <paramref name="value"/> is of an invalid type or a property does not exist or
		///   the supplied value is rejected by the validator of the corresponding metadata.
		/// </exception>
		/// <param name="name">
		///   The name of the property to set the value to. This should always match a name of an existing
		///   <see cref="IConfigurableMetadata"/> supplied by this configurable.
		/// </param>
		/// <param name="value"> The value to set the property to. </param>
		public void SetValue(string name, object value)
		{
			// Validation runs before the store is touched, so a rejected name or type leaves the
			// stored values unchanged. The metadata's validator is not consulted here, so invalid
			// values can be stored and only show up through IsConfigured.
			ValidateAgainstMetadata(name, value);

			var propertyValueSet = GetPropertyValueSet();
			// Changes live only in memory until Save is called.
			propertyValueSet[name] = value;
		}

		private void ValidateAgainstMetadata(string name, object value)
		{
			// If two metadata items share a name, only the first is used for the type check.
			var metadata = GetCachedMetadata().FirstOrDefault(cm => cm.Name == name);

			if (metadata == null)
			{
				throw new InvalidOperationException(
					String.Format("There is no metadata item with a name equal to '{0}'.", name));
			}
			else if (!value.IsValueOfType(metadata.Type))
			{
				throw new InvalidOperationException("The supplied value is of the wrong type.");
			}
		}

		private Dictionary<string, object> GetPropertyValueSet()
		{
			Dictionary<string, object> propertyValueSet;

			var key = Key;

			if (!s_settings.TryGetValue(key, out propertyValueSet))
			{
				propertyValueSet = new Dictionary<string, object>();
				// Registers an empty set at once, so values set later land in the shared
				// dictionary that Save writes out.
				s_settings[key] = propertyValueSet;
			}

			return propertyValueSet;
		}

		/// <summary>
		///   Persists all the property values set on this <see cref="IConfigurable"/>.
		/// </summary>
		/// <remarks>
		///   This method will cause all property values on all the <see cref="IConfigurable"/>
		///   objects to be persisted via serialization, not only this configurable,
		///   for convenience. It can also fail silently if the values are unable to be serialized.
		/// </remarks>
		public void Save()
		{
			try
			{
				// Writes the values of every configurable, not just this one. Any failure,
				// including a value that cannot be serialized, is swallowed, and the saved
				// settings are left unchanged.
				var data = SerializationUtil.SerializeToBytes(s_settings, new StreamingContext(StreamingContextStates.Persistence));

				var settings = Settings.Default;
				settings.ConfigurableDataDictionary = data;
				settings.Save();
			}
			catch
			{
			}
		}

		/// <summary>
		///   Creates a new <see cref="IConfigurableMetadata"/> with the given <paramref name="name"/>,
		///   generic type <typeparamref name="T"/> and <paramref name="validator"/>.
		/// </summary>
		/// <typeparam name="T"> The type of the configuration value. </typeparam>
		/// <param name="name"> The name of a property for the <see cref="IConfigurableMetadata"/>. </param>
		/// <param name="validator">
		///   A <see cref="IValidator"/> to be used to validate a configuration value.
		///   This parameter can be null to indicate all values are in fact valid.
		/// </param>
		/// <returns>
		///   The newly created <see cref="IConfigurableMetadata"/>.
		/// </returns>
		protected IConfigurableMetadata CreateMetadata<T>(string name, IValidator validator)
		{
			return new ConfigurableMetadata(name, typeof(T), validator);
		}

		/// <summary>
		///   Creates a new <see cref="IConfigurableMetadata"/> with the given <paramref name="name"/>,
		///   generic type <typeparamref name="T"/> <paramref name="validator"/>, description
		///   and HTTP based <paramref name="helpUri"/>.
		/// </summary>
		/// <typeparam name="T"> The type of the configuration value. </typeparam>
		/// <param name="name"> The name of a property for the <see cref="IConfigurableMetadata"/>. </param>
		/// <param name="validator">
		///   A <see cref="IValidator"/> to be used to validate a configuration value.
		///   This parameter can be null to indicate all values are in fact valid.
		/// </param>
		/// <param name="description">
		///   The description of the <see cref="IConfigurableMetadata"/>.
		///   This parameter can be null.
		/// </param>
		/// <param name="helpUri">
		///   A HTTP based URI that contains help to configure the <see cref="IConfigurableMetadata"/>.
		///   This parameter can be null.
		/// </param>
		/// <returns>
		///   The newly created <see cref="IConfigurableMetadata"/>.
		/// </returns>
		protected IConfigurableMetadata CreateMetadata<T>(string name, IValidator validator, string description,
		                                                  Uri helpUri)
		{
			return new ConfigurableMetadata(name, typeof(T), validator, description, helpUri);
		}

		/// <summary>
		///   Gets the value corresponding to the property from this <see cref="IConfigurable"/>
		///   whose name matches the supplied <paramref name="name"/>.
		/// </summary>
		/// <typeparam name="T">
		///   The expected type of the value. Be sure that <typeparamref name="T"/> has been registered
		///   in the metadata.
		/// </typeparam>
		/// <param name="name"> The name of the property to get the value for. </param>
		/// <returns>
		///   The value corresponding to the property from this <see cref="IConfigurable"/>
		///   whose name matches the supplied <paramref name="name"/>.
		/// </returns>
		protected T GetValue<T>(string name)
		{
			// Keeps stored values from reaching the process that received this object.
			if (m_isRemoted)
			{
				// Do not provide values to remote clients
				return default(T);
			}

			T value;

			var propertyValueSet = GetPropertyValueSet();

			object propertyValue;

			// Missing entries and entries of the wrong type both give default(T).
			if (propertyValueSet.TryGetValue(name, out propertyValue) && propertyValue.IsValueOfType<T>())
			{
				value = (T) propertyValue;
			}
			else
			{
				value = default(T);
			}

			return value;
		}

		#region De/Serialization Behavior for Remoting

		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			if (context.State == StreamingContextStates.Remoting)
			{
				// The order matters: derived values are saved and IsConfigured is evaluated before
				// m_isRemoted is set. Evaluating it afterwards would only echo the stale
				// m_isConfigured field.
				PersistValuesForRemoting();
				m_isConfigured = IsConfigured();
				m_isRemoted = true;
			}
			else
			{
				// Makes sure a persistence copy is written with the flag cleared, even if a
				// previous remoting pass left it set.
				m_isRemoted = false;
			}
		}

		[OnSerialized]
		private void OnSerialized(StreamingContext context)
		{
			if (context.State == StreamingContextStates.Remoting)
			{
				// The local instance goes back to normal behaviour once the remoted copy has been
				// written.
				m_isRemoted = false;
				ClearPersistedRemotingValues();
			}
		}

		#endregion
	}
}
