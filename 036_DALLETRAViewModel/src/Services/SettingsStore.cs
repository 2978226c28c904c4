using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using DALLETRA.Common;
using DALLETRA.Events;
using DALLETRA.MvvmCore.Contracts;
using DALLETRA.Serialization;
using DALLETRA.ViewModel.Properties;
using DALLETRA.ViewModel.Services.Contracts;
using MEFedMVVM.ViewModelLocator;

namespace DALLETRA.ViewModel.Services
{
	/// <summary>
	/// A persistent store for settings applications. Typically, a setting implementation would use this class to store name-value pairs, where the names represents the settings name and the values represent the settings value.
	/// </summary>
	/// <remarks>The settings are loaded from the user settings on construction and saved back when the application closes.</remarks>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[ExportService(ServiceType.Runtime, typeof(ISettingsStore))]
	internal sealed class SettingsStore : ISettingsStore
	{
    // The container of our settings.
    private Dictionary<string, object> m_settings;

    #region Construction
    
    /// <summary>
    /// Constructs a new instance of the SettingsStore class.
    /// </summary>
		/// <param name="mediator">Shared contract object for notification between view model objects.</param>
    /// <exception cref="ArgumentNullException"><paramref name="mediator"/> is null.</exception>
    [ImportingConstructor]
    public SettingsStore(IMediator mediator)
    {
      ArgumentValidator.CheckForNullReference(mediator, "mediator");
      // Settings are persisted only when "ApplicationClosing" is broadcast; values set after that
      // message, or in a session that ends without it, are not written.
      mediator.RegisterHandler<object>("ApplicationClosing", o => Save());
      Load();
    }

    private void Load()
    {
			// Load settings from file (if possible).
      object data = Settings.Default.UserSettingsDictionary;
			if (data != null)
			{
				// Stored bytes that fail to deserialise, or data that is not a byte array, are
				// dropped without notice, and the store then starts empty.
				try { m_settings = SerializationUtil.DeserializeFromBytes<Dictionary<string, object>>((byte[])data, new StreamingContext(StreamingContextStates.Persistence)); }
				catch { } // if not possible, fall through to create a new (empty) dictionary but ignore the exception and fail quietly.
			}
      // This also covers a successful deserialisation that returned null, so the dictionary is
      // never null after loading.
      if (m_settings == null)
        m_settings = new Dictionary<string, object>();
    }
    #endregion

    #region ISettingsStore Members

    /// <summary>
    /// Gets the value associated with a given key. If a value is not recorded, it returns the derived type's default value.
    /// </summary>
    /// <typeparam name="T">The returned type which the contained value must conform to.</typeparam>
    /// <param name="key">The prefixed key for the value.</param>
		/// <returns>If a value is recorded for key, that value; otherwise the type's default value.</returns>
    public T GetValue<T>(string key)
    {
      return GetValue(key, default(T));
    }

		/// <inheritdoc/>
		public T GetDefaultValue<T>(string key)
		{
			// Always provides the type's default value.
			return default(T);
		}

    /// <inheritdoc/>
    public T GetValue<T>(string key, T defaultValue)
    {
      object value;
			// A stored value of the wrong type is treated as absent, so a caller asking for int
			// where a string was stored gets the default rather than an exception.
			if (m_settings.TryGetValue(key, out value) && value is T)
				return (T)value;

			return defaultValue;
    }

		/// <summary>
		/// Sets the value provided to the key provided. If a value already exists it is overwritten.
		/// </summary>
		/// <typeparam name="T">The type of value being set.</typeparam>
		/// <param name="key">The key to relate the setting to.</param>
		/// <param name="value">The value being stored.</param>
    public void SetValue<T>(string key, T value)
    {
      // Every set raises ValueChanged, even when the new value equals the old one.
      m_settings[key] = value;
		  OnValueChanged(key);
    }

		/// <summary>
		/// Occurs when [value changed].
		/// </summary>
    public event EventHandler<EventArgs<string>> ValueChanged;
		
		private void OnValueChanged(string key)
		{
			// Copying the delegate first avoids a null call if the last handler unsubscribes
			// between the check and the invocation.
			var handler = ValueChanged;
			if (handler != null)
				handler(this, new EventArgs<string>(key));
    }
    #endregion

		private void Save()
		{
			try
			{
				byte[] data = SerializationUtil.SerializeToBytes(
					m_settings, new StreamingContext(StreamingContextStates.Persistence));
				// Only the settings property is assigned here; whether it reaches disk depends on
				// that settings object being saved elsewhere.
				Settings.Default.UserSettingsDictionary = data;
			}
			catch { } // exceptions swallowed silently.
		}
	}
}
