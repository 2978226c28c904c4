using System.Collections.Specialized;
using System.Configuration;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.IO;
using DALLETRA.Serialization;

namespace DALLETRA.LicenceFacilitator
{
    /// <summary>
    /// IsolatedStorageSettingsProvider, an implementation of 
    /// ApplicationSettingsBase SettingsProvider that stores settings
    /// in an isolated storage file. This has similar semantics
    /// to the standard LocalFileSettingsProvider in Whidbey.
    /// </summary>
    class IsolatedStorageSettingsProvider : SettingsProvider
    {
        /// <summary>
        /// Guards both the one-time load of storedSettings and every read or write of the settings
        /// file.
        /// </summary>
        private object sync = new object();
        /// <summary>
        ///  Dictionary of settings stored in storage file
        /// </summary>
        private volatile Dictionary<string, object> storedSettings = null;

        /// <summary>
        /// Path of file in which settings are stored
        /// </summary>
        private static readonly string iso_settings_path = "config.txt";

        /// <summary>
        /// Setting provider name, supplying one is required
        /// by SettingsProvider
        /// </summary>

        public override string ApplicationName
        {
            // The name is fixed, so every instance reports the same name and assignments are
            // ignored.
            get { return "Provisioning"; }
            set { }
        }

        /// <summary>
        /// Initialize provider. Just calls base initializer.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="settings"></param>

        public override void Initialize(string name,
            NameValueCollection settings)
        {
            // Registers under ApplicationName rather than the supplied name, so the provider's
            // name is always the same.
            base.Initialize(this.ApplicationName, settings);
        }

        /// <summary>
        /// Get a collection of setting property values
        /// </summary>
        /// <param name="context">unused</param>
        /// <param name="collection">collection of setting property values</param>
        /// <returns>collection of setting values</returns>

        public override SettingsPropertyValueCollection GetPropertyValues(
            SettingsContext context, SettingsPropertyCollection collection)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();

            foreach (SettingsProperty prop in collection)
            {
                // I don't really like BinaryFormatter semantics, but
                // that's what the provider model specifies...                
                prop.SerializeAs = SettingsSerializeAs.Binary;
                // Loaded values start not dirty. The raw stored object goes into SerializedValue,
                // and a name never stored yields null.
                SettingsPropertyValue value = new SettingsPropertyValue(prop);
                value.IsDirty = false;
                value.SerializedValue = this.GetPropertyValue(prop);
                values.Add(value);
            }

            return values;
        }

        /// <summary>
        /// Fetch a property value from stored settings
        /// </summary>
        /// <param name="prop">The property for which to find stored value</param>
        /// <returns>The stored value of the requested property</returns>

        object GetPropertyValue(SettingsProperty prop)
        {
            Dictionary<string, object> storedSettings
                = this.GetStoredSettings();

            object value;
            // On a miss, TryGetValue leaves value as null.
            storedSettings.TryGetValue(prop.Name, out value);
            return value;
        }

        /// <summary>
        /// Set a collection of property values
        /// </summary>
        /// <param name="context">unused</param>
        /// <param name="values">The collection of property values to store</param>

        public override void SetPropertyValues(SettingsContext context,
            SettingsPropertyValueCollection values)
        {
            // All values are put into the in-memory dictionary first, so each call writes the file
            // only once.
            foreach (SettingsPropertyValue value in values)
            {
                this.SetPropertyValue(value.Name, value.SerializedValue);
            }
            this.SaveSettings();
        }

        /// <summary>
        /// Set a property value in the stored settings
        /// </summary>
        /// <param name="propertyName">The name of the property to store</param>
        /// <param name="propertyValue">The property value to store</param>

        void SetPropertyValue(string propertyName, object propertyValue)
        {
            Dictionary<string, object> storedSettings
                = this.GetStoredSettings();
            storedSettings[propertyName] = propertyValue;
        }

        /// <summary>
        /// Write the stored settings to the isolated storage file
        /// </summary>

        void SaveSettings()
        {
            Dictionary<string, object> storedSettings
                = this.GetStoredSettings();

            GenericNormalisingBinaryFormatter formatter = new GenericNormalisingBinaryFormatter();
            // Serialises file access with the load in ReadSettings, so a read never overlaps a
            // write.
            lock (sync)
            {
                using (IsolatedStorageFile store = this.GetStore())
                {
                    using (IsolatedStorageFileStream isoStream = store.OpenFile(iso_settings_path,
                        FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        formatter.Serialize<Dictionary<string, object>>(isoStream, storedSettings);
                    }
                }
            }
        }

        /// <summary>
        /// Get the stored settings. This method reads the stored setting
        /// file if it has not yet been read. Locking ensures thread-safe
        /// initialization of <code>storedSettings</code>.
        /// </summary>

        Dictionary<string, object> GetStoredSettings()
        {
            // Double-checked locking. The volatile field lets threads that skip the lock see the
            // dictionary once another thread has published it.
            if (this.storedSettings == null)
            {
                lock (sync)
                {
                    if (this.storedSettings == null)
                    {
                        // ReadSettings takes the same lock again. Monitor locks are re-entrant, so
                        // this nesting does not deadlock.
                        this.storedSettings = this.ReadSettings();
                    }
                }
            }
            return this.storedSettings;
        }

        /// <summary>
        /// Read setting from isolated storage file
        /// </summary>

        Dictionary<string, object> ReadSettings()
        {
            // Open a user file.
            Dictionary<string, object> deserializedStore = null;
            lock (sync)
            {
                using (IsolatedStorageFile store = this.GetStore())
                {
                    // OpenOrCreate creates an empty file on first use, so a missing file and an
                    // empty file are handled alike.
                    using (IsolatedStorageFileStream isoStream = store.OpenFile(iso_settings_path,
                        FileMode.OpenOrCreate, FileAccess.Read))
                    {

                        // If the file was just created, the length will be 0.
                        if (isoStream.Length > 0)
                        {
                            // Read the stored settings file.
                            GenericNormalisingBinaryFormatter formatter
                                = new GenericNormalisingBinaryFormatter();
                            // Unreadable content is dropped. The next SaveSettings replaces it
                            // with the current dictionary.
                            try
                            {
                                deserializedStore = formatter.Deserialize<Dictionary<string, object>>(isoStream);
                            }
                            catch
                            {
                                // Ignore serialization errors and let the content
                                // get re-initialized from defaults
                            }
                        }
                    }
                }
            }
            // Never returns null. A missing, empty or unreadable file gives an empty dictionary.
            return deserializedStore ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Get the user's isolated storage for this assembly
        /// </summary>

        IsolatedStorageFile GetStore()
        {
            // The store is scoped to the current user and this assembly's identity. Callers
            // dispose the returned instance.
            return IsolatedStorageFile.GetUserStoreForAssembly();
        }
    }
}
